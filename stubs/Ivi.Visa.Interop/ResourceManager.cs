// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// Finds and opens the VISA resources.
    /// </summary>
    public interface ResourceManager
    {
        string[] FindRsrc(string expression);

        IMessage Open(string resourceName, AccessMode mode, int openTimeout, string optionString);
    }
}
