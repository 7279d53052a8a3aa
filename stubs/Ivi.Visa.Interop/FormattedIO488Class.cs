// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// Formatted IEEE 488.2 I/O over the session set as IO.
    /// </summary>
    public class FormattedIO488Class : FormattedIO488
    {
        /// <summary>
        /// The session that the I/O goes through.
        /// </summary>
        public IMessage IO { get; set; }
    }
}
