/*
 * Shared base for probes that check whether the instrument I/O libraries are installed and
 * running, and that look up VISA and SICL names and addresses. Each explicit interface method
 * forwards to a protected abstract method that a subclass implements against the registry. The
 * process-list liveness check is done here instead. The nested constant classes hold the registry
 * paths, subkey names and value names that every subclass reads, so a layout change is made in one
 * place.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public abstract class IOLibrariesProbe : IIOLibrariesProbe
    {
        #region Types

        /// <summary>
        /// Registry paths opened under the local-machine hive, plus the subkey and value names read
        /// beneath them. VisaInterfaceClassQualifier is also appended to an interface VISA name to
        /// build a resource string, and is used as a suffix test on subkey names.
        /// </summary>
        protected class RegistryKeys
        {
            public const string IOLibraries = @"SOFTWARE\Agilent\IO Libraries";
            public const string IOLibrariesSuite = @"SOFTWARE\Agilent\IO Libraries Suite";
            public const string IOLibrariesCurrentVersion = @"SOFTWARE\Agilent\IO Libraries\CurrentVersion";

            public const string CurrentVersion = "CurrentVersion";
            public const string Interface = "INTF";
            public const string VisaDevice = "VISADev";

            public const string VisaInterfaceType = "VISAIntfType";
            public const string VisaInterfaceResource = "VISAIntfRsrc";
            public const string VisaInterfaceClassQualifier = "::INTFC";
            public const string Name = "Name";
            public const string VisaName = "VISAName";
            public const string SiclAddress = "SiclAddress";
            public const string Devices = "Devices";
        }

        protected class RegistryValues
        {
            public const string Gpib = "GPIB";
        }

        #endregion Types

        #region Members

        /// <summary>
        /// Process name searched by TestApiAlive. It is given without the .exe extension, as
        /// Process.GetProcessesByName expects.
        /// </summary>
        private const string iProcSvr = "iprocsvr";

        #endregion Members

        #region Constructors

        protected IOLibrariesProbe()
        {
        }

        #endregion Constructors

        #region Interface methods

        bool IIOLibrariesProbe.TestInstallation()
        {
            return this.TestRegistryKeys();
        }

        /// <summary>
        /// The API counts as alive when at least one iprocsvr process exists. Every Process object
        /// is closed before the count is returned, and any exception during enumeration yields
        /// false rather than propagating.
        /// </summary>
        bool IIOLibrariesProbe.TestApiAlive()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(iProcSvr);
                for (int i = 0; i < processes.Length; i++)
                {
                    processes[i].Close();
                }
                return (processes.Length > 0);
            }
            catch
            {
            }

            return false;
        }

        List<string> IIOLibrariesProbe.QueryInterfaceVisaNames()
        {
            return this.RetrieveInterfaceVisaNames();
        }

        string IIOLibrariesProbe.QueryInterfaceSiclName(string visaName)
        {
            return this.RetrieveInterfaceSiclName(visaName);
        }

        string IIOLibrariesProbe.QueryInterfaceSiclAddress(string visaName, string interfaceParam, string sessionType)
        {
            return this.RetrieveInterfaceSiclAddress(visaName, interfaceParam, sessionType);
        }

        string IIOLibrariesProbe.QueryDeviceSiclAddress(string alias)
        {
            return this.RetrieveDeviceSiclAddress(alias);
        }

        #endregion Interface methods

        /// <summary>
        /// Subclasses return true only when every required registry key can be opened.
        /// </summary>
        protected abstract bool TestRegistryKeys();

        protected abstract List<string> RetrieveInterfaceVisaNames();
        protected abstract string RetrieveInterfaceSiclName(string visaName);
        protected abstract string RetrieveInterfaceSiclAddress(string visaName, string interfaceParam, string sessionType);
        protected abstract string RetrieveDeviceSiclAddress(string alias);
    }
}
