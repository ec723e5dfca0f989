namespace NorleNo.Branding {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written by hand in the style of the StronglyTypedResourceBuilder output; the names
    // are those the code uses, the values are in Resource1.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorleNo.Branding.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application Notes.
        /// </summary>
        public static string ApplicationNotesTopicText {
            get {
                return ResourceManager.GetString("ApplicationNotesTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select the folder to copy the kit "{0}" to..
        /// </summary>
        public static string CloneKitFormatString {
            get {
                return ResourceManager.GetString("CloneKitFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create New Project....
        /// </summary>
        public static string CreatNewPrjText {
            get {
                return ResourceManager.GetString("CreatNewPrjText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Find Example Project....
        /// </summary>
        public static string ExampleDesignText {
            get {
                return ResourceManager.GetString("ExampleDesignText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Galdenia_Logo {
            get {
                object obj = ResourceManager.GetObject("Galdenia_Logo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Developer Community.
        /// </summary>
        public static string GaldeniaDeveloperCommunityText {
            get {
                return ResourceManager.GetString("GaldeniaDeveloperCommunityText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Getting Started with PrivoNo 3.
        /// </summary>
        public static string GettingStartedWithPrivoNo3Text {
            get {
                return ResourceManager.GetString("GettingStartedWithPrivoNo3Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Getting Started with PrivoNo 5.
        /// </summary>
        public static string GettingStartedWithPrivoNo5Text {
            get {
                return ResourceManager.GetString("GettingStartedWithPrivoNo5Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help Tutorials.
        /// </summary>
        public static string HelpTutorialsText {
            get {
                return ResourceManager.GetString("HelpTutorialsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This kit needs a newer version of {0} than {1}..
        /// </summary>
        public static string IncompatableKitToolTipFormatString {
            get {
                return ResourceManager.GetString("IncompatableKitToolTipFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Introduction to Creator.
        /// </summary>
        public static string IntroToCreatorTopicText {
            get {
                return ResourceManager.GetString("IntroToCreatorTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Introduction to PrivoNo.
        /// </summary>
        public static string IntroToPrivonoTopicText {
            get {
                return ResourceManager.GetString("IntroToPrivonoTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kits.
        /// </summary>
        public static string KitsTopicText {
            get {
                return ResourceManager.GetString("KitsTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to News and Notes.
        /// </summary>
        public static string NewsAndNotesTopicText {
            get {
                return ResourceManager.GetString("NewsAndNotesTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Kits Found.
        /// </summary>
        public static string NoKitsTopicText {
            get {
                return ResourceManager.GetString("NoKitsTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap NorleNo_Banner {
            get {
                object obj = ResourceManager.GetObject("NorleNo_Banner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Existing Project....
        /// </summary>
        public static string OpenExistingPrjText {
            get {
                return ResourceManager.GetString("OpenExistingPrjText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order Samples.
        /// </summary>
        public static string OrderSamplesText {
            get {
                return ResourceManager.GetString("OrderSamplesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PrivoNo 3.
        /// </summary>
        public static string PrivoNo3TopicText {
            get {
                return ResourceManager.GetString("PrivoNo3TopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PrivoNo 5.
        /// </summary>
        public static string PrivoNo5TopicText {
            get {
                return ResourceManager.GetString("PrivoNo5TopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Page Overview.
        /// </summary>
        public static string PrivoNoCreatorStartPageTopicText {
            get {
                return ResourceManager.GetString("PrivoNoCreatorStartPageTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PrivoNo Developer Resources.
        /// </summary>
        public static string PrivonoDeveloperTopicText {
            get {
                return ResourceManager.GetString("PrivonoDeveloperTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Programmer.
        /// </summary>
        public static string PrivoNoProgrammerTopicText {
            get {
                return ResourceManager.GetString("PrivoNoProgrammerTopicText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick Start Guide.
        /// </summary>
        public static string QuickStartGuideText {
            get {
                return ResourceManager.GetString("QuickStartGuideText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RefreshImage {
            get {
                object obj = ResourceManager.GetObject("RefreshImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searching for kits....
        /// </summary>
        public static string SearchingForKitsText {
            get {
                return ResourceManager.GetString("SearchingForKitsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Support.
        /// </summary>
        public static string SupportText {
            get {
                return ResourceManager.GetString("SupportText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Training.
        /// </summary>
        public static string TrainingText {
            get {
                return ResourceManager.GetString("TrainingText", resourceCulture);
            }
        }
    }
}
