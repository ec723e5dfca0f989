namespace NorleNo.Common.Transport {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Transport.resource", typeof(resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ARMDAPName {
            get {
                return ResourceManager.GetString("ARMDAPName", resourceCulture);
            }
        }
        
        internal static string BitsSizeFixed {
            get {
                return ResourceManager.GetString("BitsSizeFixed", resourceCulture);
            }
        }

        internal static string BleErrorNoTarget {
            get {
                return ResourceManager.GetString("BleErrorNoTarget", resourceCulture);
            }
        }

        internal static string BleErrorTimeOut {
            get {
                return ResourceManager.GetString("BleErrorTimeOut", resourceCulture);
            }
        }

        internal static string BleStartScan {
            get {
                return ResourceManager.GetString("BleStartScan", resourceCulture);
            }
        }

        internal static string BleStopScan {
            get {
                return ResourceManager.GetString("BleStopScan", resourceCulture);
            }
        }

        internal static string CM0DeviceName {
            get {
                return ResourceManager.GetString("CM0DeviceName", resourceCulture);
            }
        }
        
        internal static string CM0PDeviceName {
            get {
                return ResourceManager.GetString("CM0PDeviceName", resourceCulture);
            }
        }
        
        internal static string CM3DeviceName {
            get {
                return ResourceManager.GetString("CM3DeviceName", resourceCulture);
            }
        }
        
        internal static string CommErrConfiguration {
            get {
                return ResourceManager.GetString("CommErrConfiguration", resourceCulture);
            }
        }
        
        internal static string CommErrConfiguring {
            get {
                return ResourceManager.GetString("CommErrConfiguring", resourceCulture);
            }
        }
        
        internal static string CommErrNoConfiguration {
            get {
                return ResourceManager.GetString("CommErrNoConfiguration", resourceCulture);
            }
        }
        
        internal static string CommErrNoConnection {
            get {
                return ResourceManager.GetString("CommErrNoConnection", resourceCulture);
            }
        }

        internal static string DeviceConfigurationTransport {
            get {
                return ResourceManager.GetString("DeviceConfigurationTransport", resourceCulture);
            }
        }

        internal static string I2cAddrToolTip {
            get {
                return ResourceManager.GetString("I2cAddrToolTip", resourceCulture);
            }
        }

        internal static string I2cBusDesc {
            get {
                return ResourceManager.GetString("I2cBusDesc", resourceCulture);
            }
        }

        internal static string I2cBusName {
            get {
                return ResourceManager.GetString("I2cBusName", resourceCulture);
            }
        }

        internal static string I2cErrorPacketAck {
            get {
                return ResourceManager.GetString("I2cErrorPacketAck", resourceCulture);
            }
        }

        internal static string I2cSetupError {
            get {
                return ResourceManager.GetString("I2cSetupError", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap images {
            get {
                object obj = ResourceManager.GetObject("images", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string PluginCompany {
            get {
                return ResourceManager.GetString("PluginCompany", resourceCulture);
            }
        }

        internal static string PluginDesc {
            get {
                return ResourceManager.GetString("PluginDesc", resourceCulture);
            }
        }

        internal static string PluginName {
            get {
                return ResourceManager.GetString("PluginName", resourceCulture);
            }
        }

        internal static string PluginPreferenceDevices {
            get {
                return ResourceManager.GetString("PluginPreferenceDevices", resourceCulture);
            }
        }

        internal static string PluginPreferenceName {
            get {
                return ResourceManager.GetString("PluginPreferenceName", resourceCulture);
            }
        }

        internal static string PluginPreferencePortConfig {
            get {
                return ResourceManager.GetString("PluginPreferencePortConfig", resourceCulture);
            }
        }
        
        internal static string PrivoNo3DeviceName {
            get {
                return ResourceManager.GetString("PrivoNo3DeviceName", resourceCulture);
            }
        }
        
        internal static string PrivoNo5DeviceName {
            get {
                return ResourceManager.GetString("PrivoNo5DeviceName", resourceCulture);
            }
        }
        
        internal static string PrivoNo5TCName {
            get {
                return ResourceManager.GetString("PrivoNo5TCName", resourceCulture);
            }
        }

        internal static string PrivoNo6PtmName {
            get {
                return ResourceManager.GetString("PrivoNo6PtmName", resourceCulture);
            }
        }

        internal static string SpiBusDesc {
            get {
                return ResourceManager.GetString("SpiBusDesc", resourceCulture);
            }
        }

        internal static string SpiBusName {
            get {
                return ResourceManager.GetString("SpiBusName", resourceCulture);
            }
        }

        internal static string UnknownTargetDesc {
            get {
                return ResourceManager.GetString("UnknownTargetDesc", resourceCulture);
            }
        }
        
        internal static string UnknownTargetName {
            get {
                return ResourceManager.GetString("UnknownTargetName", resourceCulture);
            }
        }

        internal static string UnsupportedDeviceDesc {
            get {
                return ResourceManager.GetString("UnsupportedDeviceDesc", resourceCulture);
            }
        }
    }
}
