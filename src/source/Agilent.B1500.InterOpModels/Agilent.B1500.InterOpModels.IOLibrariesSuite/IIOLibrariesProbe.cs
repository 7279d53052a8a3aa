using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.B1500.InterOpModels.IOLibrariesSuite
{
    public interface IIOLibrariesProbe
    {

        //Note that the SICL Address is different from Visa address
        //VISA http://peabody.sourceforge.net/visasyntax.html


        Boolean TestInstallation();
        /// <summary>
        /// The tests expect true only while a process named iprocsvr runs.
        /// </summary>
        Boolean TestApiAlive();
        /// <summary>
        /// The tests expect the GPIB interfaces only, such as GPIB0 but not TCPIP0.
        /// </summary>
        List<string> QueryInterfaceVisaNames();

        //gpib0
        //gpib1
        //sicllan0
        //sicl2
        string QueryInterfaceSiclName(string visaName);

        //GPIB0
        //TCPIP0
        string QueryInterfaceSiclAddress(string visaName,
        string interfaceParam, string sessionType);

        //GPIB0[16][::INSTR]
        //TCPIP0[1.1.1.1][::INSTR]
        //[]not compulsory
        string QueryDeviceSiclAddress(string alias);

    }

}
