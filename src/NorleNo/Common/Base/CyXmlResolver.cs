using System;
using System.Net;
using System.IO;

/// Detects if a DTD is a local file and returns it if so
namespace NorleNo.Common.Base {
    public class CyXmlResolver : System.Xml.XmlResolver {
        private ICredentials m_creds;
        public override System.Net.ICredentials Credentials {
            set {
                m_creds = value;
            }
        }
        public override Object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn) {
            FileStream fileStr = null;
            string absolutePath = absoluteUri.AbsolutePath;

            try {
                if (File.Exists(absoluteUri.AbsolutePath)) {
                    fileStr = new FileStream(absoluteUri.AbsolutePath, FileMode.Open,
                                             FileAccess.Read);
                }
            }
            catch (Exception ex) {
                ex.ToString();
            }

            if (fileStr == null) {
                // first we must find where the current executable resides
                string installLoc = CyApp.GetCurrentApp().InstallLocation;
                installLoc = Path.Combine(installLoc, "dtd");
                installLoc = Path.Combine(installLoc, Path.GetFileName(absolutePath));
                try {
                    fileStr = new FileStream(installLoc, FileMode.Open,
                                             FileAccess.Read);
                }
                catch (Exception) {
                    // don't do anything, an exception will be thrown by someone else
                }
            }

            return fileStr;
        }
    }
}
