// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// A message-based session on a resource.
    /// </summary>
    public interface IMessage
    {
        string ResourceName { get; }

        int Timeout { get; set; }

        bool TerminationCharacterEnabled { get; set; }

        short ReadSTB();

        void Close();
    }
}
