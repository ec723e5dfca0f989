/*
 * Lists the user's template projects from a configurable folder. The manager reads the folder from
 * the settings class, then keeps only subfolders named *.cydsn that contain a matching .cyprj
 * file. An empty stored location stands for the default folder under the user data path.
 */
using System;
using System.Configuration;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyMyTemplatesMgr
    {
        public System.Collections.Generic.IList<CyMyTemplateProject> Projects { get; private set; }

        public CyMyTemplatesMgr()
        {
            // Reading this property can also write the setting when it is empty.
            string myTemplatesLocation = CyApp.AquireSettings<CyMyTemplatesLocationSettings>().MyTemplatesLocation;

            Projects = new System.Collections.Generic.List<CyMyTemplateProject>();
            if (Directory.Exists(myTemplatesLocation))
            {
                // If enumeration throws, the exception is swallowed and any projects already added
                // stay in the list.
                try
                {
                    //Find template projects
                    string fileName;
                    foreach (string projectFolder in Directory.GetDirectories(myTemplatesLocation, "*.cydsn"))
                    {
                        fileName = Path.GetFileNameWithoutExtension(projectFolder);
                        // Example: folder "Foo.cydsn" gives "Foo", so "Foo.cydsn/Foo.cyprj" must
                        // exist.
                        if (File.Exists(Path.Combine(projectFolder, fileName + ".cyprj")))
                        {
                            Projects.Add(new CyMyTemplateProject(fileName, projectFolder));
                        }
                    }
               }
                catch (Exception)
                {
                }
            }
        }
    }

    [SettingsProvider(typeof(CyLocalFileSettingsProvider))]
    public sealed class CyMyTemplatesLocationSettings : CyApplicationSettingsBase
	{
        private const string TEMPLATE_PROJECT_FOLDER = "My Templates";
        public const string MY_TEMPLATES_LOCATION = "MyTemplatesLocation";

        private static string DefaultTemplateProjectPath
        {
            get { return Path.Combine(CyApp.DefaultUserDataPath, TEMPLATE_PROJECT_FOLDER); }
        }


        public CyMyTemplatesLocationSettings()
		{
			// UpgradeRequired defaults to true, so Upgrade runs on the first construction and the
			// flag is then cleared.
			if( UpgradeRequired )
			{
				Upgrade();
				UpgradeRequired = false;
			}
		}

		[UserScopedSetting]
		[DefaultSettingValue( "true" )]
		public bool UpgradeRequired
		{
			get => ( bool )this[ "UpgradeRequired" ];
			set => this[ "UpgradeRequired" ] = value;
		}

		[DefaultSettingValue( "" )]
		[UserScopedSetting]
        public string MyTemplatesLocation
        {
            get
            {
                string myTemplatesLocation = ( (string) this[ MY_TEMPLATES_LOCATION ] ).Trim();

                if( string.IsNullOrEmpty( myTemplatesLocation ) )
                {
                    // Going through the setter stores an empty string again, because the value
                    // equals the default path.
                    myTemplatesLocation = MyTemplatesLocation = DefaultTemplateProjectPath;
                }

                return myTemplatesLocation;
            }
            // Storing empty instead of the default path means each read recomputes the default
            // from CyApp.DefaultUserDataPath.
            set => this[ MY_TEMPLATES_LOCATION ] = CyBasic.StringEqual( value, DefaultTemplateProjectPath ) ? string.Empty : value;
        }
    }
}
