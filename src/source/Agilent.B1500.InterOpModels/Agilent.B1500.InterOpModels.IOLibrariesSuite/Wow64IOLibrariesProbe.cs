/*
 * Performs the same registry lookups as NativeIOLibrariesProbe, but through ReadOnlyRegistry and
 * ReadOnlyRegistryKey, whose GetValue is used here as returning a string directly.
 * IOLibrariesProbeFactory creates it in a 32-bit process when Wow64Probe.TestWow64() is true.
 * RetrieveVisaInterface finds the INTF-prefixed subkey for a VISA name, and the SICL lookups
 * branch on IsVersion17 between two registry layouts. When no registry entry exists, they fall
 * back to P/Invoke calls into the VISA DLL. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Agilent.B1500.InterOpModels.Wow64;
using System.Runtime.InteropServices;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public class Wow64IOLibrariesProbe : IOLibrariesProbe
    {
        #region AgVisa32 constants

        /// <summary>
        /// VI_KTATTR_SICL_NAME
        /// </summary>
        private const int VI_KTATTR_SICL_NAME = 0x0FFF803E;

        /// <summary>
        /// VI_KTATTR_SICL_INTF_NAME
        /// </summary>
        private const int VI_KTATTR_SICL_INTF_NAME = 0x0FFF803F;

        /// <summary>
        /// VI_KTATTR_TULIP_INTERFACE_NAME
        /// </summary>
        private const int VI_KTATTR_TULIP_INTERFACE_NAME = 0x0FFF802C;

        #endregion AgVisa32 constants

        #region Constructors

        public Wow64IOLibrariesProbe()
            : base()
        {
        }

        #endregion Constructors

        #region Overriden methods

        /// <summary>
        /// Returns false on the first path that cannot be opened; each opened key is closed
        /// immediately since only its existence is checked.
        /// </summary>
        protected override bool TestRegistryKeys()
        {
            string[] keyNames = new string[]
            {
                RegistryKeys.IOLibraries,
                RegistryKeys.IOLibrariesSuite
            };
            foreach (string key in keyNames)
            {
                ReadOnlyRegistryKey registryKey = ReadOnlyRegistry.LocalMachine.OpenSubKey(key);
                if (registryKey == null)
                {
                    return false;
                }

                registryKey.Close();
            }

            return true;
        }

        protected override List<string> RetrieveInterfaceVisaNames()
        {
            List<string> list = new List<string>();
            // A missing CurrentVersion key yields an empty list rather than null.
            using (ReadOnlyRegistryKey rootKey = ReadOnlyRegistry.LocalMachine.OpenSubKey(RegistryKeys.IOLibrariesCurrentVersion))
            {
                if (rootKey == null)
                {
                    return list;
                }

                foreach (string subKeyName in rootKey.GetSubKeyNames())
                {
                    // Prefix test on the upper-cased subkey name: INTF0 qualifies, while a name
                    // containing INTF later does not.
                    if (subKeyName.ToUpper().IndexOf(RegistryKeys.Interface) == 0)
                    {
                        ReadOnlyRegistryKey subKey = rootKey.OpenSubKey(subKeyName);
                        if (subKey != null)
                        {
                            using (subKey)
                            {
                                string val = subKey.GetValue(RegistryKeys.VisaInterfaceType);
                                // A missing type value compares unequal to GPIB and is skipped.
                                // The comparison is case-sensitive.
                                if (val != RegistryValues.Gpib)
                                {
                                    // Only GPIB interfaces are interested at.
                                    continue;
                                }
                                // Only GPIB interfaces with a non-null VISAName are added.
                                val = subKey.GetValue(RegistryKeys.VisaName);
                                if (val != null)
                                {
                                    list.Add(val);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Maps a VISA interface name to its SICL interface name. With a registry entry: version 17
        /// returns Name; other versions return the SiclAddress of the first VISAIntfRsrc child
        /// ending in ::INTFC (or Name if that address is empty), return Name for USB, TCPIP or a
        /// missing VISAIntfRsrc, and return null when no child matches. Without an entry: LAN gives
        /// lan, otherwise the VISA DLL is queried, and string.Empty is returned on failure.
        /// </summary>
        protected override string RetrieveInterfaceSiclName(string visaName)
        {
            // Upper-casing here makes the LAN, USB and TCPIP checks case-insensitive. A null
            // argument throws.
            visaName = visaName.ToUpper();

            ReadOnlyRegistryKey visaInterface = RetrieveVisaInterface(visaName);
            if (visaInterface == null)
            {
                // Only reached when no registry interface matched, so LAN is answered with a fixed
                // name instead of a VISA call.
                if (visaName == "LAN")
                {
                    return "lan";
                }

                try
                {
                    int sesn = 0;
                    AgVisa32.viOpenDefaultRM(out sesn);
                    // A zero session means the default resource manager was not opened; the method
                    // then returns string.Empty.
                    if (sesn != 0)
                    {
                        StringBuilder sb = new StringBuilder(100);
                        // For GPIB0 the builder holds GPIB0::INTFC on the way in and whatever text
                        // viGetAttribute leaves on the way out, which becomes the result.
                        sb.Append(visaName);
                        sb.Append(RegistryKeys.VisaInterfaceClassQualifier);
                        AgVisa32.viGetAttribute(sesn, Wow64IOLibrariesProbe.VI_KTATTR_SICL_INTF_NAME, sb);
                        // The session is closed before returning. Any exception from the DLL calls
                        // is swallowed and leads to string.Empty.
                        AgVisa32.viClose(sesn);
                        return sb.ToString();
                    }
                }
                catch
                {
                }

                return string.Empty;
            }

            using (visaInterface)
            {
                // Version 17 keeps the SICL name in the interface key's Name value.
                if (IsVersion17())
                {
                    return visaInterface.GetValue(RegistryKeys.Name);
                }

                using (ReadOnlyRegistryKey visaInterfaceSubKey = visaInterface.OpenSubKey(RegistryKeys.VisaInterfaceResource))
                {
                    string siclName = visaInterface.GetValue(RegistryKeys.Name);

                    // USB and TCPIP names, or an interface without VISAIntfRsrc, return the Name
                    // value unchanged.
                    if (visaInterfaceSubKey == null || visaName.Contains("USB") || visaName.Contains("TCPIP"))
                    {
                        return siclName;
                    }

                    foreach (string subKeyName in visaInterfaceSubKey.GetSubKeyNames())
                    {
                        // Checks that the upper-cased name ends with ::INTFC: the last match index
                        // must be length minus 7, e.g. index 5 for GPIB0::INTFC (length 12).
                        if (subKeyName.ToUpper().LastIndexOf(RegistryKeys.VisaInterfaceClassQualifier) ==
                                subKeyName.Length - RegistryKeys.VisaInterfaceClassQualifier.Length)
                        {
                            string siclAddress = visaInterfaceSubKey.OpenSubKey(subKeyName).GetValue(RegistryKeys.SiclAddress);
                            // The first matching child decides the result. An empty or null
                            // SiclAddress falls back to Name.
                            return string.IsNullOrEmpty(siclAddress) ? siclName : siclAddress;
                        }
                    }
                }
            }

            // Returned when VISAIntfRsrc has no child ending in ::INTFC.
            return null;
        }

        /// <summary>
        /// Maps a VISA interface name, interface parameter and session type to a device SICL
        /// address. Version 17 matches an interface child named INTERFACEPARAM::SESSIONTYPE. Older
        /// layouts match a VISADev child named VISANAME::INTERFACEPARAM, then its
        /// VISANAME::INTERFACEPARAM::SESSIONTYPE child, or else its first child. With no registry
        /// entry the VISA DLL is asked. string.Empty is returned when nothing matches.
        /// </summary>
        protected override string RetrieveInterfaceSiclAddress(string visaName, string interfaceParam, string sessionType)
        {
            visaName = visaName.ToUpper();

            ReadOnlyRegistryKey visaInterface = RetrieveVisaInterface(visaName);
            if (visaInterface == null)
            {
                try
                {
                    int sesn = 0;
                    AgVisa32.viOpenDefaultRM(out sesn);
                    if (sesn != 0)
                    {
                        StringBuilder sb = new StringBuilder(100);
                        // The resource string is built as, e.g., GPIB0::22::INSTR before
                        // requesting the SICL name attribute through the StringBuilder overload.
                        sb.Append(visaName);
                        sb.Append("::");
                        sb.Append(interfaceParam);
                        sb.Append("::");
                        sb.Append(sessionType);
                        AgVisa32.viGetAttribute(sesn, Wow64IOLibrariesProbe.VI_KTATTR_SICL_NAME, sb);
                        AgVisa32.viClose(sesn);
                        return sb.ToString();
                    }
                }
                catch
                {
                }

                return string.Empty;
            }

            using (visaInterface)
            {
                if (IsVersion17())
                {
                    // Upper-cased target such as 22::INSTR, compared with each child name
                    // upper-cased, so the match ignores case.
                    string sub = (interfaceParam + "::" + sessionType).ToUpper();
                    string[] subs = visaInterface.GetSubKeyNames();
                    foreach (string s in subs)
                    {
                        if (s.ToUpper().Equals(sub))
                        {
                            return visaInterface.OpenSubKey(s).GetValue(RegistryKeys.SiclAddress);
                        }
                    }

                }
                else
                {
                    using (ReadOnlyRegistryKey visaDevice = visaInterface.OpenSubKey(RegistryKeys.VisaDevice))
                    {
                        if (visaDevice == null)
                        {
                            return string.Empty;
                        }

                        // Upper-cased, e.g. GPIB0::22, so the comparison with each upper-cased
                        // section name ignores case.
                        string visaNameIntf = (visaName + "::" + interfaceParam).ToUpper();
                        foreach (string deviceSection in visaDevice.GetSubKeyNames())
                        {
                            if (deviceSection.ToUpper().Equals(visaNameIntf))
                            {
                                string[] allSubKeys = visaDevice.OpenSubKey(deviceSection).GetSubKeyNames();
                                // Session types longer than two characters, e.g. INSTR, are tried
                                // first as GPIB0::22::INSTR. Otherwise, or if no child matches,
                                // the section's first child is used.
                                if (sessionType.Length > 2)
                                {
                                    visaNameIntf = visaNameIntf + "::" + sessionType;
                                    foreach (string subKeyName in allSubKeys)
                                    {
                                        if (subKeyName.ToUpper().Equals(visaNameIntf))
                                        {
                                            return visaDevice.OpenSubKey(deviceSection).OpenSubKey(subKeyName).GetValue(RegistryKeys.SiclAddress);
                                        }
                                    }
                                }
                                // Fallback to the first child in enumeration order.
                                return visaDevice.OpenSubKey(deviceSection).OpenSubKey(allSubKeys[0]).GetValue(RegistryKeys.SiclAddress);
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks the alias up as a value under CurrentVersion\Devices; null when the root or
        /// Devices key is missing, otherwise whatever GetValue returns for the alias.
        /// </summary>
        protected override string RetrieveDeviceSiclAddress(string alias)
        {
            using (ReadOnlyRegistryKey rootKey = ReadOnlyRegistry.LocalMachine.OpenSubKey(RegistryKeys.IOLibrariesCurrentVersion))
            {
                if (rootKey == null)
                {
                    return (null);
                }

                using (ReadOnlyRegistryKey devicesKey = rootKey.OpenSubKey(RegistryKeys.Devices))
                {
                    return ((devicesKey == null) ? (null) : (devicesKey.GetValue(alias)));
                }
            }
        }

        #endregion Overriden methods

        #region Helper methods

        /// <summary>
        /// Returns the first INTF-prefixed subkey whose VISAName equals name ignoring case, left
        /// open for the caller to dispose. The root key is disposed on return.
        /// </summary>
        private static ReadOnlyRegistryKey RetrieveVisaInterface(string name)
        {
            using (ReadOnlyRegistryKey rootKey = ReadOnlyRegistry.LocalMachine.OpenSubKey(RegistryKeys.IOLibrariesCurrentVersion))
            {
                if (rootKey == null)
                {
                    return (null);
                }

                foreach (string subKeyName in rootKey.GetSubKeyNames())
                {
                    if (subKeyName.ToUpper().IndexOf(RegistryKeys.Interface) == 0)
                    {
                        ReadOnlyRegistryKey subKey = rootKey.OpenSubKey(subKeyName);
                        if (subKey != null)
                        {
                            string visaName = subKey.GetValue(RegistryKeys.VisaName);
                            if (visaName == null)
                            {
                                // A subkey with no VISAName is closed before moving to the next
                                // one.
                                subKey.Close();
                                continue;
                            }
                            if (visaName.ToUpper() == name.ToUpper())
                            {
                                return (subKey);
                            }
                        }
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// True only when the suite's CurrentVersion subkey has a CurrentVersion value whose part
        /// before the first dot parses to 17. For example, "17.0.5" is true, but "16.3" and a
        /// dotless "17" are false. Parse errors are swallowed as false.
        /// </summary>
        private bool IsVersion17()
        {
            bool rlt = false;
            ReadOnlyRegistryKey key = ReadOnlyRegistry.LocalMachine.OpenSubKey(RegistryKeys.IOLibrariesSuite);
            if (key != null)
            {
                ReadOnlyRegistryKey subKey = key.OpenSubKey(RegistryKeys.CurrentVersion);
                if (subKey != null)
                {
                    string buildVersion = subKey.GetValue(RegistryKeys.CurrentVersion);
                    if (buildVersion != null)
                    {
                        int location = buildVersion.IndexOf('.');
                        if (location >= 0)
                        {
                            try
                            {
                                int versionNumber = int.Parse(buildVersion.Substring(0, location));
                                if (versionNumber == 17)
                                {
                                    rlt = true;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return rlt;
        }

		/// <summary>
		/// P/Invoke bindings into the VISA DLL by export ordinal, matching the native probe's set.
		/// The viGetAttribute overloads share one ordinal and differ only in how the value is
		/// marshaled; the lookups above use the StringBuilder form.
		/// </summary>
		internal class AgVisa32
		{
			[DllImport("AGVISA32.DLL", EntryPoint = "#141", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viOpenDefaultRM(out int sesn);

			[DllImport("AGVISA32.DLL", EntryPoint = "#131", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi);

			[DllImport("AGVISA32.DLL", EntryPoint = "#132", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viClose(int vi);

			[DllImport("AGVISA32.DLL", EntryPoint = "#133", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viGetAttribute(int vi, int attrName, out byte attrValue);

			[DllImport("AGVISA32.DLL", EntryPoint = "#133", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viGetAttribute(int vi, int attrName, out Int16 attrValue);

			[DllImport("AGVISA32.DLL", EntryPoint = "#133", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viGetAttribute(int vi, int attrName, out Int32 attrValue);

			[DllImport("AGVISA32.DLL", EntryPoint = "#133", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
			public static extern int viGetAttribute(int vi, int attrName, StringBuilder attrValue);
		}

        #endregion Helper methods
    }
}
