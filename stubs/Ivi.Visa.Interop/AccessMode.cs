// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// How a session locks its resource.
    /// </summary>
    public enum AccessMode
    {
        /// <summary>
        /// VISA also has EXCLUSIVE_LOCK and SHARED_LOCK; this stub lacks them.
        /// </summary>
        NO_LOCK = 0
    }
}
