namespace NorleNo.Common.Transport.Win32DeviceIO {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Common.Transport.Win32DeviceIO.resource", typeof(resource).Assembly);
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
        
        internal static string BLE_PluginDesc {
            get {
                return ResourceManager.GetString("BLE_PluginDesc", resourceCulture);
            }
        }
        
        internal static string BLE_PluginName {
            get {
                return ResourceManager.GetString("BLE_PluginName", resourceCulture);
            }
        }
        
        internal static string BleErrorConnectionFailed {
            get {
                return ResourceManager.GetString("BleErrorConnectionFailed", resourceCulture);
            }
        }
        
        internal static string BleErrorMtuSize {
            get {
                return ResourceManager.GetString("BleErrorMtuSize", resourceCulture);
            }
        }
        
        internal static string BleErrorNoBootloaderCharacteristic {
            get {
                return ResourceManager.GetString("BleErrorNoBootloaderCharacteristic", resourceCulture);
            }
        }
        
        internal static string BleErrorNoBootloaderDescriptor {
            get {
                return ResourceManager.GetString("BleErrorNoBootloaderDescriptor", resourceCulture);
            }
        }
        
        internal static string BleErrorNoBootloaderService {
            get {
                return ResourceManager.GetString("BleErrorNoBootloaderService", resourceCulture);
            }
        }
        
        internal static string BleErrorPassKeyResponse {
            get {
                return ResourceManager.GetString("BleErrorPassKeyResponse", resourceCulture);
            }
        }
        
        internal static string BleErrorTerminateConnectionFalied {
            get {
                return ResourceManager.GetString("BleErrorTerminateConnectionFalied", resourceCulture);
            }
        }
        
        internal static string BleErrorWriteDescriptorFailed {
            get {
                return ResourceManager.GetString("BleErrorWriteDescriptorFailed", resourceCulture);
            }
        }
        
        internal static string PluginCompany {
            get {
                return ResourceManager.GetString("PluginCompany", resourceCulture);
            }
        }
        
        internal static string Serial_PluginDesc {
            get {
                return ResourceManager.GetString("Serial_PluginDesc", resourceCulture);
            }
        }
        
        internal static string Serial_PluginName {
            get {
                return ResourceManager.GetString("Serial_PluginName", resourceCulture);
            }
        }
    }
}
