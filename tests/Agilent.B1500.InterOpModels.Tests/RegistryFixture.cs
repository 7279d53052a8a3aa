using System;
using System.IO;
using Microsoft.Win32;

namespace Agilent.B1500.InterOpModels.Tests
{
    /// <summary>
    /// Points Mono's registry at a temporary folder of the tests' own, and writes IO Libraries configurations there.
    /// </summary>
    public sealed class RegistryFixture : IDisposable
    {
        private const string Agilent = @"SOFTWARE\Agilent";

        /// <summary>
        /// A fresh folder per fixture, so concurrent test runs do not share a registry.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));

        public RegistryFixture()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", this.store);
        }

        /// <summary>
        /// Removes every IO Libraries key.
        /// </summary>
        public void Clear()
        {
            // false lets this succeed when the key is absent, as on the first Clear.
            Registry.LocalMachine.DeleteSubKeyTree(Agilent, false);
        }

        /// <summary>
        /// Creates a key under HKEY_LOCAL_MACHINE\SOFTWARE\Agilent with the values given as name, value pairs.
        /// </summary>
        public void Write(string path, params string[] values)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Agilent + @"\" + path))
            {
                // values holds name, value pairs; an odd count makes values[i + 1] throw.
                for (int i = 0; i < values.Length; i += 2)
                {
                    key.SetValue(values[i], values[i + 1]);
                }
            }
        }

        public void Dispose()
        {
            Directory.Delete(this.store, true);
        }
    }
}
