// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

using System.Runtime.InteropServices;

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// A session on a listed resource, open until it is closed.
    /// </summary>
    internal class MessageSession : IMessage
    {
        #region Members

        private const int VI_ERROR_INV_OBJECT = unchecked((int)0xBFFF000E);

        private bool open = true;

        #endregion Members

        #region Constructors

        internal MessageSession(string resourceName)
        {
            this.ResourceName = resourceName;
        }

        #endregion Constructors

        #region Properties

        public string ResourceName { get; private set; }

        public int Timeout { get; set; }

        public bool TerminationCharacterEnabled { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the status byte: 0, as no service is requested.
        /// </summary>
        public short ReadSTB()
        {
            if (!this.open)
            {
                throw new COMException("The session is closed.", VI_ERROR_INV_OBJECT);
            }
            // Always 0 in this stub; VISA reads the status byte from the instrument.
            return 0;
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        public void Close()
        {
            this.open = false;
        }

        #endregion Methods
    }
}
