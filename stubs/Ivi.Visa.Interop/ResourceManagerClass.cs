// Stand-in for the VISA COM library (Ivi.Visa.Interop) that the IO Libraries Suite installs on Windows.
// Its instruments are a list of VISA resource strings (the file that VISA_RESOURCES names), not devices.

using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Ivi.Visa.Interop
{
    /// <summary>
    /// The resource manager over the instruments listed in the file that VISA_RESOURCES names.
    /// </summary>
    public class ResourceManagerClass : ResourceManager
    {
        #region Members

        private const string ResourcesVariable = "VISA_RESOURCES";

        private const int VI_ERROR_RSRC_NFOUND = unchecked((int)0xBFFF0011);

        #endregion Members

        #region Methods

        /// <summary>
        /// Returns the listed resources that the VISA expression matches whole, ignoring case:
        /// '?' is any one character, '*' any number of repeats of what stands before it.
        /// </summary>
        public string[] FindRsrc(string expression)
        {
            StringBuilder pattern = new StringBuilder("^(?:");
            foreach (char c in expression)
            {
                // Only '?' and '*' are special here; VISA also treats '+', '|', brackets and
                // parentheses as operators.
                pattern.Append(c == '?' ? "." : c == '*' ? "*" : Regex.Escape(c.ToString()));
            }
            pattern.Append(")$");

            Regex regex = new Regex(pattern.ToString(), RegexOptions.IgnoreCase);
            string[] found = ReadResources().Where(r => regex.IsMatch(r)).ToArray();
            if (found.Length == 0)
            {
                throw new COMException("No resource matches " + expression + ".", VI_ERROR_RSRC_NFOUND);
            }
            return found;
        }

        /// <summary>
        /// Opens a session on a listed resource.
        /// </summary>
        public IMessage Open(string resourceName, AccessMode mode, int openTimeout, string optionString)
        {
            // Mode, timeout and options are ignored here, unlike VISA.
            string listed = ReadResources().FirstOrDefault(
                r => string.Equals(r, resourceName, StringComparison.OrdinalIgnoreCase));
            if (listed == null)
            {
                throw new COMException("Resource " + resourceName + " is not present.", VI_ERROR_RSRC_NFOUND);
            }
            return new MessageSession(listed);
        }

        /// <summary>
        /// Reads the listed resources, one a line; none when VISA_RESOURCES is unset.
        /// </summary>
        private static string[] ReadResources()
        {
            string path = Environment.GetEnvironmentVariable(ResourcesVariable);
            if (string.IsNullOrEmpty(path))
            {
                return new string[0];
            }
            return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        #endregion Methods
    }
}
