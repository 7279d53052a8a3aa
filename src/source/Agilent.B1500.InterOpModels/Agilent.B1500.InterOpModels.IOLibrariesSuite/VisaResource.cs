/*
 * Lists VISA resources on the GPIB, USB and TCPIP buses using the one resource manager created in
 * the constructor. Search runs three FindRsrc patterns and concatenates their results. A pattern
 * that throws contributes nothing instead of failing the whole search, so an empty array means no
 * pattern returned anything.
 */
using System;
using System.Collections.Generic;
using Ivi.Visa.Interop;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public class VisaResource
    {
        ResourceManager _rm;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VisaResource()
        {
            _rm = new ResourceManagerClass(); 
        }

        /// <summary>
        /// Results keep pattern order (GPIB, then USB, then TCPIP) and FindRsrc's order within
        /// each; duplicates are not removed.
        /// </summary>
        public string[] Search()
        {
            string[] resources = null;
            List<string> list = new List<string>();
            try
            {
                resources = _rm.FindRsrc("GPIB?*");
                foreach (string s in resources)
                {
                    list.Add(s);
                }
            }
            catch (Exception e) { }
            try
            {
                resources = _rm.FindRsrc("USB?*");
                foreach (string s in resources)
                {
                    list.Add(s);
                }
            }
            catch (Exception e) { }
            try
            {
                resources = _rm.FindRsrc("TCPIP?*");
                foreach (string s in resources)
                {
                    list.Add(s);
                }
            }
            catch (Exception e) { }

            return list.ToArray();
        }
    }
   
}
