// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// Formatted IEEE 488.2 I/O over a session.
    /// </summary>
    public interface FormattedIO488
    {
        /// <summary>
        /// VISA's interface also has WriteString and ReadString; this stub has only IO.
        /// </summary>
        IMessage IO { get; set; }
    }
}
