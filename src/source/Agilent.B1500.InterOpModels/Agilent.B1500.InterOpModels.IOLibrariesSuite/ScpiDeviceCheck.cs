/*
 * Checks whether a VISA address can be opened through the VISA COM interop, recording the outcome
 * in a flag instead of throwing. The constructor stores the address. Open or Open_NoStbCheck
 * creates the session once, with a 2000 ms timeout and the termination character enabled. For GPIB
 * addresses, Open also reads the status byte, so an exception from that read also counts as
 * failure. GetVerifyResult and GetResourceName report the outcome, and Close drops the session so
 * a later Open reconnects.
 */
using System;
using Ivi.Visa.Interop;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public class ScpiDeviceCheck
    {
        private string _address;
        private int _timeout = 2000;            // ms.
        /// <summary>
        /// This field stays set after Close, so GetResourceName keeps reporting the last opened
        /// resource.
        /// </summary>
        private IMessage _msg;
        private FormattedIO488 _io488;
        /// <summary>
        /// Outcome of the last Open call; it is false until an Open runs.
        /// </summary>
        private bool verifyResult;

        /// <summary>
        /// Constructor. Stores the address of the device.
        /// </summary>
        public ScpiDeviceCheck(string address)
        {
            _address = address;
        }

        /// <summary>
        /// Opens the connection to the device.
        /// </summary>
        public void Open()
        {
            // Set to true before the null check, so calling Open again while connected reports
            // success without touching the device.
            verifyResult = true;

            if (_io488 == null)
            {
                // The lock object is static, so session opening is serialised across all
                // instances.
                lock (syncObject)
                {
                    try
                    {
                        // A null address throws NullReferenceException here, and the catch below
                        // turns it into a false result like any other failure.
                        if (_address.Equals(""))
                        {
                            throw new Exception("Address has not been set.");
                        }
                        ResourceManager rm = new ResourceManagerClass();
                        _msg = (IMessage)rm.Open(_address, AccessMode.NO_LOCK, _timeout, "");

                        _io488 = new FormattedIO488Class();
                        _io488.IO = _msg;

                        _io488.IO.Timeout = _timeout;
                        _io488.IO.TerminationCharacterEnabled = true;

                        if (IsGpibAddress())
                        {
                            _io488.IO.ReadSTB();
                        }
                    }
                    catch (Exception e)
                    {
                        verifyResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same as Open but skips the GPIB status-byte read, so success only means the resource
        /// opened.
        /// </summary>
        public void Open_NoStbCheck()
        {
            verifyResult = true;

            if (_io488 == null)
            {
                lock (syncObject)
                {
                    try
                    {
                        if (_address.Equals(""))
                        {
                            throw new Exception("Address has not been set.");
                        }
                        ResourceManager rm = new ResourceManagerClass();
                        _msg = (IMessage)rm.Open(_address, AccessMode.NO_LOCK, _timeout, "");

                        _io488 = new FormattedIO488Class();
                        _io488.IO = _msg;

                        _io488.IO.Timeout = _timeout;
                        _io488.IO.TerminationCharacterEnabled = true;
                    }
                    catch (Exception e)
                    {
                        verifyResult = false;
                    }
                }
            }
        }

        /// <summary>
        /// Closes the current connection to the device.
        /// </summary>
        public void Close()
        {
            // Does nothing when no session is open. After closing, the next Open creates a new
            // session.
            if (_io488 != null)
            {
                _io488.IO.Close();
                _io488 = null;
            }
        }

        /// <summary>
        /// Returns the result of verification.
        /// </summary>
        public bool GetVerifyResult()
        {
            return verifyResult;
        }

        /// <summary>
        /// Returns the device name, if the connection ran successfully.
        /// </summary>
        public string GetResourceName()
        {
            if (_msg != null)
            {
                return _msg.ResourceName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks if address corresponds to a GPIB session.
        /// </summary>
        private bool IsGpibAddress()
        {
            // Only the text before the first colon is tested, e.g. GPIB0 from GPIB0::22::INSTR.
            // The test is case-insensitive and also accepts any prefix that merely contains GPIB.
            string[] addressParts = _address.Split(new char[] { ':' });
            if (addressParts[0].Length != 0 && addressParts[0].ToUpper().Contains("GPIB"))
            {
                return true;
            }
            return false;
        }

        private static readonly object syncObject = new object();
    }

}
