/*
 * Calling Touch runs no code, since its body is empty.
 */
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;

namespace NorleNo.Gde.Common
{
    public static class CyTypeMapperTouch
    {
        static public void Touch()
        {
        }
    }
}
