using System;
using Microsoft.Win32;

namespace Agilent.B1500.InterOpModels.Wow64
{
    /// <summary>
    /// A registry key that is opened without write access.
    /// </summary>
    public sealed class ReadOnlyRegistryKey : IDisposable
    {
        #region Members

        /// <summary>
        /// Owned by this wrapper: Close and Dispose close it.
        /// </summary>
        private readonly RegistryKey key;

        #endregion Members

        #region Constructors

        internal ReadOnlyRegistryKey(RegistryKey key)
        {
            this.key = key;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Opens a subkey for reading; null when it is absent.
        /// </summary>
        public ReadOnlyRegistryKey OpenSubKey(string name)
        {
            // false opens without write access; an absent subkey stays null instead of being
            // wrapped.
            RegistryKey subKey = this.key.OpenSubKey(name, false);
            return (subKey == null) ? null : new ReadOnlyRegistryKey(subKey);
        }

        /// <summary>
        /// Returns the names of the subkeys.
        /// </summary>
        public string[] GetSubKeyNames()
        {
            return this.key.GetSubKeyNames();
        }

        /// <summary>
        /// Returns a string value; null when it is absent or not a string.
        /// </summary>
        public string GetValue(string name)
        {
            // The as cast turns DWORD, binary and multi-string values into null instead of
            // throwing.
            return this.key.GetValue(name) as string;
        }

        /// <summary>
        /// Closes the key.
        /// </summary>
        public void Close()
        {
            // Subkeys from OpenSubKey are separate keys and need their own Close.
            this.key.Close();
        }

        /// <summary>
        /// Closes the key.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        #endregion Methods
    }
}
