/*
 * Checks VisaResource and ScpiDeviceCheck against a resource list that ResourceManagerClass reads
 * from the file that VISA_RESOURCES names. xUnit builds the class anew for each test, so the
 * constructor writes a fresh list and points the variable at it. Dispose unsets the variable and
 * deletes the file.
 */
using System;
using System.IO;
using Agilent.B1500.InterOpModels.IOLibrariesSuite;
using Xunit;

namespace Agilent.B1500.InterOpModels.Tests
{
    /// <summary>
    /// The instruments, listed for the VISA stand-in in the file that VISA_RESOURCES names.
    /// </summary>
    public sealed class VisaInstrumentTests : IDisposable
    {
        private readonly string list = Path.GetTempFileName();

        public VisaInstrumentTests()
        {
            // Search is expected to leave out the serial ASRL1 entry.
            File.WriteAllLines(this.list, new[] { "GPIB0::17::INSTR", "ASRL1::INSTR", "USB0::0x0957::0x1234::MY123::0::INSTR", "TCPIP0::127.0.0.1::inst0::INSTR" });
            Environment.SetEnvironmentVariable("VISA_RESOURCES", this.list);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
            File.Delete(this.list);
        }

        [Fact]
        public void SearchGivesTheGpibUsbAndTcpipResources()
        {
            Assert.Equal(
                new[] { "GPIB0::17::INSTR", "USB0::0x0957::0x1234::MY123::0::INSTR", "TCPIP0::127.0.0.1::inst0::INSTR" },
                new VisaResource().Search());

            // With the variable unset, nothing is listed, and FindRsrc throws when nothing
            // matches. Search is expected to return empty rather than throw.
            Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
            Assert.Empty(new VisaResource().Search());
        }

        [Fact]
        public void ScpiDeviceCheckVerifiesListedAddressesOnly()
        {
            ScpiDeviceCheck check = new ScpiDeviceCheck("GPIB0::17::INSTR");
            check.Open();
            Assert.True(check.GetVerifyResult());
            Assert.Equal("GPIB0::17::INSTR", check.GetResourceName());
            check.Close();

            check = new ScpiDeviceCheck("TCPIP0::127.0.0.1::inst0::INSTR");
            check.Open_NoStbCheck();
            Assert.True(check.GetVerifyResult());
            check.Close();

            // ResourceManagerClass.Open throws for an unlisted address and for an empty one. Open
            // here is still expected not to throw, and to leave verification false and the
            // resource name empty.
            foreach (string address in new[] { "GPIB0::5::INSTR", "" })
            {
                check = new ScpiDeviceCheck(address);
                check.Open();
                Assert.False(check.GetVerifyResult());
                Assert.Equal(string.Empty, check.GetResourceName());
            }
        }
    }
}
