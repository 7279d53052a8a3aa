using Microsoft.Win32;

namespace Agilent.B1500.InterOpModels.Wow64
{
    /// <summary>
    /// The registry's 64-bit view, read without WOW64 redirection.
    /// </summary>
    public static class ReadOnlyRegistry
    {
        #region Members

        /// <summary>
        /// HKEY_LOCAL_MACHINE in its 64-bit view.
        /// </summary>
        public static readonly ReadOnlyRegistryKey LocalMachine =
            new ReadOnlyRegistryKey(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64));

        #endregion Members
    }
}
