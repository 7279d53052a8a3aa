/*
 * Runs each IIOLibrariesProbe query against both NativeIOLibrariesProbe and Wow64IOLibrariesProbe
 * over a registry that RegistryFixture keeps in a temporary folder. One fixture serves the whole
 * class, so each test begins with Install, which clears the Agilent keys and writes a full
 * configuration before creating the probe. The version written decides which of the two written
 * layouts the probe is expected to read. The TestApiAlive test runs a process named iprocsvr
 * instead of writing keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using Agilent.B1500.InterOpModels.IOLibrariesSuite;
using Xunit;

namespace Agilent.B1500.InterOpModels.Tests
{
    /// <summary>
    /// The probes, on IO Libraries configurations that the tests write.
    /// </summary>
    public class IOLibrariesProbeTests : IClassFixture<RegistryFixture>
    {
        /// <summary>
        /// Below 17, the probe is expected to read the VISAIntfRsrc and VISADev keys, which give
        /// hpib7 names.
        /// </summary>
        private const string Older = "16.3.1";
        /// <summary>
        /// At 17, the probe is expected to read the interface's Name value and the INTF0\17::INSTR
        /// key, which give gpib0 names.
        /// </summary>
        private const string Version17 = "17.2.2";

        private readonly RegistryFixture registry;

        public IOLibrariesProbeTests(RegistryFixture registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// Writes a configuration holding both layouts, with distinct values: the version picks the one that is read.
        /// </summary>
        private IIOLibrariesProbe Install(Type probeType, string version)
        {
            // Clearing first drops keys left by an earlier test or version, since the fixture is
            // shared.
            this.registry.Clear();
            this.registry.Write(@"IO Libraries Suite\CurrentVersion", "CurrentVersion", version);
            this.registry.Write(@"IO Libraries\CurrentVersion\INTF0", "VISAName", "GPIB0", "VISAIntfType", "GPIB", "Name", "gpib0");
            this.registry.Write(@"IO Libraries\CurrentVersion\INTF0\VISAIntfRsrc\GPIB0::INTFC", "SiclAddress", "hpib7");
            this.registry.Write(@"IO Libraries\CurrentVersion\INTF0\VISADev\GPIB0::17\GPIB0::17::INSTR", "SiclAddress", "hpib7,17");
            this.registry.Write(@"IO Libraries\CurrentVersion\INTF0\17::INSTR", "SiclAddress", "gpib0,17");
            // A TCPIP interface lets the tests check that QueryInterfaceVisaNames leaves it out
            // and that QueryInterfaceSiclName maps TCPIP0 to lan0.
            this.registry.Write(@"IO Libraries\CurrentVersion\INTF1", "VISAName", "TCPIP0", "VISAIntfType", "TCPIP", "Name", "lan0");
            this.registry.Write(@"IO Libraries\CurrentVersion\Devices", "B1500", "gpib0,23");
            // The cast throws for a type that does not implement IIOLibrariesProbe.
            return (IIOLibrariesProbe)Activator.CreateInstance(probeType);
        }

        [Fact]
        public void CreateGivesTheNativeProbeInA64BitProcess()
        {
            Assert.IsType<NativeIOLibrariesProbe>(IOLibrariesProbeFactory.Create());
        }

        [Theory]
        [InlineData(typeof(NativeIOLibrariesProbe))]
        [InlineData(typeof(Wow64IOLibrariesProbe))]
        public void TestInstallationNeedsBothKeys(Type probeType)
        {
            IIOLibrariesProbe probe = this.Install(probeType, Older);
            Assert.True(probe.TestInstallation());

            this.registry.Clear();
            // Only the IO Libraries key remains, without IO Libraries Suite, so installation must
            // read false. Reusing the same probe also requires it to read the registry on each
            // call.
            this.registry.Write(@"IO Libraries\CurrentVersion");
            Assert.False(probe.TestInstallation());
        }

        [Fact]
        public void TestApiAliveWhileIProcSvrRuns()
        {
            IIOLibrariesProbe probe = IOLibrariesProbeFactory.Create();
            Assert.False(probe.TestApiAlive());

            // A unique folder keeps runs apart. Copying /bin/sleep under the name iprocsvr gives a
            // process of that name that lives 60 seconds, so this test needs a Unix-like host.
            string folder = Path.Combine(Path.GetTempPath(), "iprocsvr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string program = Path.Combine(folder, "iprocsvr");
            File.Copy("/bin/sleep", program);
            using (Process server = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(probe.TestApiAlive());
                }
                finally
                {
                    // This runs even when the assertion fails. Waiting for exit ensures that the
                    // process is gone before its folder is deleted and before the final false is
                    // checked.
                    server.Kill();
                    server.WaitForExit();
                    Directory.Delete(folder, true);
                }
            }
            Assert.False(probe.TestApiAlive());
        }

        [Theory]
        [InlineData(typeof(NativeIOLibrariesProbe))]
        [InlineData(typeof(Wow64IOLibrariesProbe))]
        public void QueryInterfaceVisaNamesGivesTheGpibInterfaces(Type probeType)
        {
            IIOLibrariesProbe probe = this.Install(probeType, Older);
            Assert.Equal(new[] { "GPIB0" }, probe.QueryInterfaceVisaNames());
        }

        [Theory]
        [InlineData(typeof(NativeIOLibrariesProbe))]
        [InlineData(typeof(Wow64IOLibrariesProbe))]
        public void QueryInterfaceSiclNameReadsTheLayoutOfTheVersion(Type probeType)
        {
            IIOLibrariesProbe probe = this.Install(probeType, Older);
            Assert.Equal("hpib7", probe.QueryInterfaceSiclName("GPIB0"));
            Assert.Equal("lan0", probe.QueryInterfaceSiclName("TCPIP0"));
            // LAN matches no written interface yet gives lan, while the unknown GPIB7 gives an
            // empty string.
            Assert.Equal("lan", probe.QueryInterfaceSiclName("LAN"));
            Assert.Equal(string.Empty, probe.QueryInterfaceSiclName("GPIB7"));

            probe = this.Install(probeType, Version17);
            Assert.Equal("gpib0", probe.QueryInterfaceSiclName("GPIB0"));
        }

        [Theory]
        [InlineData(typeof(NativeIOLibrariesProbe))]
        [InlineData(typeof(Wow64IOLibrariesProbe))]
        public void QueryInterfaceSiclAddressReadsTheLayoutOfTheVersion(Type probeType)
        {
            IIOLibrariesProbe probe = this.Install(probeType, Older);
            Assert.Equal("hpib7,17", probe.QueryInterfaceSiclAddress("GPIB0", "17", "INSTR"));
            Assert.Equal(string.Empty, probe.QueryInterfaceSiclAddress("GPIB7", "17", "INSTR"));

            probe = this.Install(probeType, Version17);
            Assert.Equal("gpib0,17", probe.QueryInterfaceSiclAddress("GPIB0", "17", "INSTR"));
        }

        [Theory]
        [InlineData(typeof(NativeIOLibrariesProbe))]
        [InlineData(typeof(Wow64IOLibrariesProbe))]
        public void QueryDeviceSiclAddressGivesTheAddressOfTheAlias(Type probeType)
        {
            IIOLibrariesProbe probe = this.Install(probeType, Older);
            Assert.Equal("gpib0,23", probe.QueryDeviceSiclAddress("B1500"));
            // An unknown alias gives null, unlike the empty string that unknown interfaces give.
            Assert.Null(probe.QueryDeviceSiclAddress("B2900"));
        }
    }
}
