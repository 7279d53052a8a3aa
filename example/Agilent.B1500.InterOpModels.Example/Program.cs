/*
 * Prints a console report of what the probe from IOLibrariesProbeFactory finds: whether IO
 * Libraries is installed and its process server running, then the SICL name of each interface VISA
 * name, then, for each resource that VisaResource.Search returns, its SICL address and whether a
 * ScpiDeviceCheck opened on it verifies. A device alias passed as the first argument is looked up
 * last.
 */
using System;
using Agilent.B1500.InterOpModels.IOLibrariesSuite;

namespace Agilent.B1500.InterOpModels.Example
{
    /// <summary>
    /// Probes IO Libraries and the instruments as a B1500 application does.
    /// </summary>
    public static class Program
    {
        #region Methods

        /// <summary>
        /// Prints what the probe finds; the argument is a device alias.
        /// </summary>
        public static void Main(string[] args)
        {
            IIOLibrariesProbe probe = IOLibrariesProbeFactory.Create();
            Console.WriteLine("IO Libraries installed: " + probe.TestInstallation());
            Console.WriteLine("Process server running: " + probe.TestApiAlive());

            foreach (string visaName in probe.QueryInterfaceVisaNames())
            {
                Console.WriteLine("Interface " + visaName + ": SICL name " + probe.QueryInterfaceSiclName(visaName));
            }

            foreach (string resource in new VisaResource().Search())
            {
                // Splitting on "::" makes the first part the interface, the second the address and
                // the last the resource type: "GPIB0::17::INSTR" gives GPIB0, 17 and INSTR.
                string[] parts = resource.Split(new string[] { "::" }, StringSplitOptions.None);
                string siclAddress = probe.QueryInterfaceSiclAddress(parts[0], parts[1], parts[parts.Length - 1]);

                ScpiDeviceCheck check = new ScpiDeviceCheck(resource);
                check.Open();
                Console.WriteLine("Resource " + resource + ": SICL address " + siclAddress + ", verified " + check.GetVerifyResult());
                check.Close();
            }

            // The alias is optional, so with no arguments this step is skipped.
            if (args.Length > 0)
            {
                Console.WriteLine("Alias " + args[0] + ": SICL address " + probe.QueryDeviceSiclAddress(args[0]));
            }
        }

        #endregion Methods
    }
}
