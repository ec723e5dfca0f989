/*
 * Sends a ".mem" probe to the espresso server and succeeds only when the next line read back is
 * exactly ".ok"; an IOException maps to WRITE_FAILED or READ_FAILED.
 */
using System;
using System.IO;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public class CyEspMemCheck : ICyEspressoIO
    {
        public CyEspStatus WriteToEspresso(TextWriter tw)
        {
            try
            {
                tw.WriteLine(".mem");
            }
            catch (IOException)
            {
                return CyEspStatus.WRITE_FAILED;
            }
            return CyEspStatus.SUCCESS;
        }

        public CyEspStatus ReadFromEspresso(TextReader tr)
        {
            string line = null;
            try
            {
                line = tr.ReadLine();
            }
            catch (IOException) { }
            if ((line == null) || !line.Equals(".ok"))
            {
                return CyEspStatus.READ_FAILED;
            }
            return CyEspStatus.SUCCESS;
        }
    }
}
