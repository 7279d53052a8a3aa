using System;

namespace Agilent.B1500.InterOpModels.Wow64
{
    /// <summary>
    /// Tells whether this process runs under WOW64.
    /// </summary>
    public static class Wow64Probe
    {
        #region Methods

        /// <summary>
        /// Returns true for a 32-bit process on a 64-bit Windows.
        /// </summary>
        public static bool TestWow64()
        {
            // A 32-bit Windows and a 64-bit process both give false.
            return Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
        }

        #endregion Methods
    }
}
