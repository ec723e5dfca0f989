using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Debugger.UsbHid
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCode]
    internal class resource
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal resource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("NorleNo.Common.Debugger.UsbHid.resource", typeof(resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ChannelDescPid
        {
            get { return ResourceManager.GetString("ChannelDescPid", resourceCulture); }
        }

        internal static string ChannelDescVid
        {
            get { return ResourceManager.GetString("ChannelDescVid", resourceCulture); }
        }

        internal static string ChannelName
        {
            get { return ResourceManager.GetString("ChannelName", resourceCulture); }
        }

        internal static string PluginCompany
        {
            get { return ResourceManager.GetString("PluginCompany", resourceCulture); }
        }

        internal static string PluginDesc
        {
            get { return ResourceManager.GetString("PluginDesc", resourceCulture); }
        }

        internal static string PluginName
        {
            get { return ResourceManager.GetString("PluginName", resourceCulture); }
        }

        internal static string TargetDesc
        {
            get { return ResourceManager.GetString("TargetDesc", resourceCulture); }
        }

        internal static string TargetName
        {
            get { return ResourceManager.GetString("TargetName", resourceCulture); }
        }
    }
}
