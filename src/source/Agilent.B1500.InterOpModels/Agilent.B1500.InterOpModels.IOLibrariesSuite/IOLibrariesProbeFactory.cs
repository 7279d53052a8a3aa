/*
 * Picks the probe for the current process. A 64-bit process (IntPtr.Size 8) gets the native probe;
 * any other size gets the WOW64 probe when Wow64Probe.TestWow64() is true, else the native one.
 */
using System;
using Agilent.B1500.InterOpModels.Wow64;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public static class IOLibrariesProbeFactory
    {
        public static IIOLibrariesProbe Create()
        {
            switch (IntPtr.Size)
            {
                case 4:
                default:
                    return
                        (Wow64Probe.TestWow64() ? (IIOLibrariesProbe)new Wow64IOLibrariesProbe() :
                            new NativeIOLibrariesProbe());

                case 8:
                    return new NativeIOLibrariesProbe();
            }
        }
    }
}
