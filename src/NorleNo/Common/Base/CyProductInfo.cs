/*
 * Immutable record of an application name, a product name and an executable file name. The factory
 * takes the application name from the running Windows Forms application's ProductName and uses
 * fixed product and executable names.
 */
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public class CyProductInfo
    {
        public const string PRIVONO_CREATOR_PRODUCT_NAME = "PrivoNo Creator";

        public readonly string AppName;
        public readonly string ProductName;
        public readonly string ProductExe;
        
        public CyProductInfo(string appName, string productName, string productExe)
        {
            AppName = appName;
            ProductName = productName;
            ProductExe = productExe;
        }

        public static CyProductInfo CreatePrivoNoCreatorInfo()
        {
            return new CyProductInfo(Application.ProductName, PRIVONO_CREATOR_PRODUCT_NAME, "privono_creator.exe");
        }
    }
}
