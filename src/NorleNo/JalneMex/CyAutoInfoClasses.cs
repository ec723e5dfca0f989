using System;
using System.Drawing;
using System.IO;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Information for the New Item form being presented to the user, used
    /// for adding new item(s) to a project/component.
    /// </summary>
    [Serializable]
    public class CyAutoPmNewItemInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The Name of the item to be created. If the Name is an extension or filter
        /// then the FileType should be Custom. Otherwise it could be any valid item name 
        /// in that component type (i.e. CYAPI.C, component.cs).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// File type of the item that is being asked for.
        /// </summary>
        public CyAutoPmTplType FileType { get; private set; }

        /// <summary>
        /// Specialized constructor for this type which allows the initializaion of
        /// all the public properties.
        /// </summary>
        /// <param name="name">Name of the item to be added</param>
        /// <param name="fileType">The type of the item that is being added</param>
        public CyAutoPmNewItemInfo(string name, CyAutoPmTplType fileType)
        {
            // Both properties have private setters, so these values are fixed once constructed.
            this.Name = name;
            this.FileType = fileType;
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a watch point has to be added.
    /// </summary>
    [Serializable]
    public class CyAutoDbgWatchPtInfo : MarshalByRefObject
    {
        /// <summary>
        /// The name of the variable that has to be set as watch
        /// </summary>
        public string VariableName { get; private set; }

        /// <summary>
        /// Watch type (either read, write, or break)
        /// </summary>
        public CyAutoDbgWatchType WatchType { get; private set; }

		/// <summary>
        /// True of a hardware breakpoint should be created, false otherwise.
        /// </summary>
        public bool Hardware { get; private set; }

		/// <summary>
        /// True if break point should be a one-shot, false otherwise.
        /// </summary>
        public bool Temporary { get; private set; }

        /// <summary>
        /// Number of breaks to ignore (0 disables this)
        /// </summary>
        public uint HitCountCondition { get; private set; }

        /// <summary>
        /// Expression that will trigger a break when evaluated as true.
        /// String.Empty for none.
        /// </summary>
        public string BreakCondition { get; private set; }

        /// <summary>
        /// Flags whether the breakpoint is enabled.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="var">Variable Name</param>
        /// <param name="type">Watch type (read/write)</param>
        public CyAutoDbgWatchPtInfo(string var, CyAutoDbgWatchType type) :
            this(var, type, true, false, 0, string.Empty, true)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="var">Variable Name</param>
        /// <param name="type">Watch type (read/write)</param>
        /// <param name="hardware">True if it is a hardware break point, false if software</param>
		/// <param name="temporary">True if the break point should be a one shot</param>
		/// <param name="hitCondition">Number of breaks to ignore (0 to disable)</param>
		/// <param name="breakCondition">Expression that will trigger a break when evaluated as true. String.Empty for none</param>
		/// <param name="enable">Flags whether the breakpoint is enabled</param>
		public CyAutoDbgWatchPtInfo(string var, CyAutoDbgWatchType type, bool hardware, bool temporary, uint hitCondition, string breakCondition, bool enable)
        {
            // All values are stored as given; no checks are made for a null or empty variable name
            // or a null condition.
            VariableName = var;
            WatchType = type;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCondition;
            BreakCondition = breakCondition;
            Enabled = enable;
        }
        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Returning null from InitializeLifetimeService gives the remote object no lease, so
            // it stays alive for as long as the process holds it, regardless of how long callers
            // keep it idle.
            return null;
        }
    }


    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a file breakpoint has to be added.
    /// </summary>
    [Serializable]
    public class CyAutoDbgFileBrkPtInfo : System.MarshalByRefObject
    {
        /// <summary>
        /// Canonical file name of the file to place the file break point.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Line number (one-based) of where to place the File Break Point.
        /// This is the line number that have to match the actual breakpoint,
        /// otherwise the breakpoint won't hit.
        /// </summary>
        public uint LineNumber { get; private set; }

        /// <summary>
        /// True of a hardware breakpoint should be created, false otherwise.
        /// Hardware breakpoints are expected to be infrequent and, hence, are
        /// significantly slower, but they can be placed anywhere in the code.
        /// </summary>
        public bool Hardware { get; private set; }

        /// <summary>
        /// True if break point should be a one-shot, false otherwise.
        /// </summary>
        public bool Temporary { get; private set; }

        /// <summary>
        /// Number of breaks to ignore (0 disables this)
        /// </summary>
        public uint HitCountCondition { get; private set; }

        /// <summary>
        /// Expression that will trigger a break when evaluated as true.
        /// String.Empty for none.
        /// </summary>
        public string BreakCondition { get; private set; }

        /// <summary>
        /// Flags whether the breakpoint is enabled.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="canonicalFileName">Canonical file name of the file to place the file break point.</param>
        /// <param name="lineNum">Line number (one-based) of where to place the File Break Point</param>
        public CyAutoDbgFileBrkPtInfo(string canonicalFileName, uint lineNum) :
            this(canonicalFileName, lineNum, true, false, 0, string.Empty, true)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="file">The Debugger ready text doc containing break point</param>
        /// <param name="lineNum">Line number (one-based) of where to place the File Break Point</param>
        public CyAutoDbgFileBrkPtInfo(ICyAutoFwkTextDoc file, uint lineNum) :
            this(file.FileName, lineNum)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="canonicalFileName">Canonical file name of the file to place the file break point.</param>
        /// <param name="lineNum">Line number (one-based) of where to place the File Break Point</param>
        /// <param name="hardware">True if it is a hardware break point, false if software</param>
        /// <param name="temporary">True if the break point should be a one shot</param>
        /// <param name="hitCondition">Number of breaks to ignore (0 to disable)</param>
        /// <param name="breakCondition">Expression that will trigger a break when evaluated as true. String.Empty for none</param>
        /// <param name="enable">Flags whether the breakpoint is enabled</param>
        public CyAutoDbgFileBrkPtInfo(string canonicalFileName, uint lineNum, bool hardware, bool temporary, uint hitCondition, string breakCondition, bool enable)
        {
            // Values are stored as given; lineNum is documented as one-based, but 0 is not
            // rejected here.
            FileName = canonicalFileName;
            LineNumber = lineNum;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCondition;
            BreakCondition = breakCondition;
            Enabled = enable;
        }

        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Null gives an infinite lease; without this override the remote proxy could expire
            // while the call is still being handled.
            return null;
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager an address breakpoint has to be added.
    /// </summary>
    [Serializable]
    public class CyAutoDbgAddrBrkPtInfo : System.MarshalByRefObject
    {
        /// <summary>
        /// The Address where to place the breakpoint
        /// </summary>
        public ulong Address { get; private set; }

        /// <summary>
        /// True of a hardware breakpoint should be created, false otherwise.
        /// Hardware breakpoints are expected to be infrequent and, hence, are
        /// significantly slower, but they can be placed anywhere in the code.
        /// </summary>
        public bool Hardware { get; private set; }

        /// <summary>
        /// True if break point should be a one-shot, false otherwise.
        /// </summary>
        public bool Temporary { get; private set; }

        /// <summary>
        /// Number of breaks to ignore (0 disables this)
        /// </summary>
        public uint HitCountCondition { get; private set; }

        /// <summary>
        /// Expression that will trigger a break when evaluated as true.
        /// String.Empty for none.
        /// </summary>
        public string BreakCondition { get; private set; }

        /// <summary>
        /// Flags whether the breakpoint is enabled.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="addr">The Address where to place the breakpoint</param>
        public CyAutoDbgAddrBrkPtInfo(ulong addr) :
            this(addr, true, false, 0, string.Empty, true)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="addr">The Address where to place the breakpoint</param>
        /// <param name="hardware">True if it is a hardware break point, false if software</param>
        /// <param name="temporary">True if the break point should be a one shot</param>
        /// <param name="hitCondition">Number of breaks to ignore (0 to disable)</param>
        /// <param name="breakCondition">Expression that will trigger a break when evaluated as true. String.Empty for none</param>
        /// <param name="enable">Flags whether the breakpoint is enabled</param>
        public CyAutoDbgAddrBrkPtInfo(ulong addr, bool hardware, bool temporary, uint hitCondition, string breakCondition, bool enable)
        {
            // The address is stored unchecked; any ulong value is accepted.
            Address = addr;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCondition;
            BreakCondition = breakCondition;
            Enabled = enable;
        }

        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Null gives an infinite lease so the remoted instance does not expire.
            return null;
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a function breakpoint has to be added.
    /// </summary>
    [Serializable]
    public class CyAutoDbgFuncBrkPtInfo : System.MarshalByRefObject
    {
        /// <summary>
        /// The Name of the function where to place the breakpoint
        /// </summary>
        public string FunctionName { get; private set; }

        /// <summary>
        /// True of a hardware breakpoint should be created, false otherwise.
        /// Hardware breakpoints are expected to be infrequent and, hence, are
        /// significantly slower, but they can be placed anywhere in the code.
        /// </summary>
        public bool Hardware { get; private set; }

        /// <summary>
        /// True if break point should be a one-shot, false otherwise.
        /// </summary>
        public bool Temporary { get; private set; }

        /// <summary>
        /// Number of breaks to ignore (0 disables this)
        /// </summary>
        public uint HitCountCondition { get; private set; }

        /// <summary>
        /// Expression that will trigger a break when evaluated as true.
        /// String.Empty for none.
        /// </summary>
        public string BreakCondition { get; private set; }

        /// <summary>
        /// Flags whether the breakpoint is enabled.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="funcName">The Name of the function where to place the breakpoint</param>
        public CyAutoDbgFuncBrkPtInfo(string funcName) :
            this(funcName, true, false, 0, string.Empty, true)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="funcName">The Name of the function where to place the breakpoint</param>
        /// <param name="hardware">True if it is a hardware break point, false if software</param>
        /// <param name="temporary">True if the break point should be a one shot</param>
        /// <param name="hitCondition">Number of breaks to ignore (0 to disable)</param>
        /// <param name="breakCondition">Expression that will trigger a break when evaluated as true. String.Empty for none</param>
        /// <param name="enable">Flags whether the breakpoint is enabled</param>
        public CyAutoDbgFuncBrkPtInfo(string funcName, bool hardware, bool temporary, uint hitCondition, string breakCondition, bool enable)
        {
            // funcName is stored unchecked; null and empty are accepted.
            FunctionName = funcName;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCondition;
            BreakCondition = breakCondition;
            Enabled = enable;
        }

        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Null gives an infinite lease so the remoted instance does not expire.
            return null;
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a memory watchpoint has to be added.
    /// </summary>
    [Serializable]
    public class CyAutoDbgMemWatchPtInfo : MarshalByRefObject
    {
        /// <summary>
        /// The Memory Address of the watchpoint
        /// </summary>
        public uint HardwareAddress { get; private set; }

        /// <summary>
        /// Number of bits to mask on the breakpoint. This should be a number
        /// between 0 and 'width without masking in bits - 1.'
        /// The value is a log-base-2 of the number of bits to be masked.
        ///</summary>
        public byte MaskBits { get; private set; }

        /// <summary>
        /// True of a hardware breakpoint should be created, false otherwise.
        /// </summary>
        public bool Hardware { get; private set; }

        /// <summary>
        /// True if break point should be a one-shot, false otherwise.
        /// </summary>
        public bool Temporary { get; private set; }

        /// <summary>
        /// Number of breaks to ignore (0 disables this)
        /// </summary>
        public uint HitCount { get; private set; }

        /// <summary>
        /// Expression that will trigger a break when evaluated as true.
        /// String.Empty for none
        /// </summary>
        public string Condition { get; private set; }

        /// <summary>
        /// Flags whether the breakpoint is enabled
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Watch type
        /// </summary>
        public CyAutoDbgWatchType WatchType { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="hardwareAddr">Memory Address of the watchpoint</param>
        /// <param name="maskBits">
        /// Number of bits to mask on the breakpoint. This should be a number
        /// between 0 and 'width without masking in bits - 1.'
        /// The value is a log-base-2 of the number of bits to be masked.
        ///</param>
        /// <param name="type">Watch type (read/write)</param>
        public CyAutoDbgMemWatchPtInfo(uint hardwareAddr, byte maskBits, CyAutoDbgWatchType type) :
            this(hardwareAddr, maskBits, type, true, false, 0, string.Empty, true)
        {
        }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="hardwareAddr">Memory Address of the watchpoint</param>
        /// <param name="maskBits">
        /// Number of bits to mask on the breakpoint. This should be a number
        /// between 0 and 'width without masking in bits - 1.'
        /// The value is a log-base-2 of the number of bits to be masked.
        ///</param>
        /// <param name="type">Watch type (read/write)</param>
        /// <param name="hardware">True if it is a hardware break point, false if software</param>
        /// <param name="temporary">True if the break point should be a one shot</param>
        /// <param name="hitCount">Number of breaks to ignore (0 to disable)</param>
        /// <param name="condition">Expression that will trigger a break when evaluated as true. String.Empty for none</param>
        /// <param name="enable">Flags whether the breakpoint is enabled</param>
        public CyAutoDbgMemWatchPtInfo(uint hardwareAddr, byte maskBits, CyAutoDbgWatchType type, bool hardware, bool temporary, uint hitCount, string condition, bool enable)
        {
            // MaskBits is stored without range checks; the documented upper bound is not enforced
            // here.
            HardwareAddress = hardwareAddr;
            MaskBits = maskBits;
            WatchType = type;
            Hardware = hardware;
            Temporary = temporary;
            HitCount = hitCount;
            Condition = condition;
            Enabled = enable;
        }

        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Null gives an infinite lease so the remoted instance does not expire.
            return null;
        }
    }

    /// <summary>
    /// The class contains all the information that is necessary to communicate to
    /// Project Manager a debug target has to be tied to the selected debugger
    /// </summary>
    [Serializable]
    public class CyAutoDbgAttachToTargetInfo : System.MarshalByRefObject
    {
        /// <summary>
        /// Path to the debug file for the target (canonical path to .cycdx file)
        /// </summary>
        public string DebugFile { get; private set; }

        /// <summary>
        /// True - debugger should halt the target on attach.
        /// False - debugger should leave the target in it's current state on attach.
        /// </summary>
        public bool HaltTargetOnAttach { get; private set; }

        /// <summary>
        /// Instance of target to attach debugger to
        /// </summary>
        public ICyAutoDbgTarget Target { get; private set; }

        /// <summary>
        /// Creates an instance of the information class that can be sent over to
        /// the Project Manager. Various options can be set using this class
        /// </summary>
        /// <param name="dbgFile">Path to the debug file for the target</param>
        /// <param name="haltTargetonAttach">Flags whether the debugger should halt the target on attach</param>
        /// <param name="target">Instance of target to attach debugger to</param>
        public CyAutoDbgAttachToTargetInfo(string dbgFile, bool haltTargetonAttach, ICyAutoDbgTarget target)
        {
            // The target reference is stored as passed; a null target is not rejected here.
            DebugFile = dbgFile;
            HaltTargetOnAttach = haltTargetonAttach;
            Target = target;
        }

        /// <summary>
        /// Overridden method. Instead of the default lifetime of about 5 minutes,
        /// the marshalled object gets an infinite lifetime.
        /// </summary>
        /// <returns>Null, which means an infinite lifetime.</returns>
        public override object InitializeLifetimeService()
        {
            // Null gives an infinite lease, which also keeps the object alive for as long as it
            // holds the target reference.
            return null;
        }
    }

    /// <summary>
    /// This class is used as an argument to the ShowSaveAsEx API in the
    /// IDesignEnv/IPrjSimpleApiEx/IWrkEx interface.
    /// </summary>
    /// <remarks>
    /// This class encompasses the main file options such as the Name of the
    /// file, the File type, and the encoding that can be associated with a file.
    /// </remarks>
    [Serializable]
    public class CyAutoFwkSaveAsInfo : JalneMex.CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Default constructor. Creates an instance of this class with an empty
        /// Name, File Type of CyAutoPmTplType.Misc and default encoding as UTF8.
        /// </summary>
        public CyAutoFwkSaveAsInfo()
        {
            //Set the initial values of these
            FileName = "";
            // Misc is the default type; the document-based constructor does not set it, so it
            // starts as the enum's zero value instead.
            FileType = CyAutoPmTplType.Misc;
            // UTF8 here is the encoding that emits a byte order mark.
            FileEncoding = System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// Creates an instance of this class initialized with the referenced
        /// document.
        /// </summary>
        public CyAutoFwkSaveAsInfo(ICyAutoFwkDoc doc)
        {
            // doc is dereferenced directly, so a null doc throws NullReferenceException.
            FileName = doc.FileName;
            // FileType is not copied from the document, so callers that need a specific type must
            // set it afterwards.
            FileEncoding = doc.FileEncoding;
        }

        /// <summary>
        /// The name of the file for the Save As. Usually the path and the file
        /// name. Assumed to be full path.
        /// </summary>
        new public string FileName { get; set; }

        /// <summary>
        /// The file type for the Save As.
        /// </summary>
        public CyAutoPmTplType FileType { get; set; }

        /// <summary>
        /// The encoding that is desired for the file
        /// </summary>
        public System.Text.Encoding FileEncoding { get; set; }
    }

    /// <summary>
    /// Provides with a class to hold all the information required for printing a
    /// specific document. This is currently not supported and any code that uses
    /// this class is not guaranteed to be run correctly, or even at all.
    /// </summary>
    [Serializable]
    public class CyAutoFwkDocPrintInfo : JalneMex.CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CyAutoFwkDocPrintInfo()
        {
        }
    }

    /// <summary>
    /// Provides with a class to hold all the information required for opening an
    /// existing document.
    /// </summary>
    [Serializable]
    public class CyAutoFwkOpenInfo : JalneMex.CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The file name of the document to open. Assumed to be full path.
        /// </summary>
        new public string FileName { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CyAutoFwkOpenInfo()
        {
        }
    }

    /// <summary>
    /// Provides with the class for holding the Find and Replace related information
    /// as specified by the user in the Find and Replace Dialogs
    /// </summary>
    [Serializable]
    public class CyAutoFwkFindInfo : JalneMex.CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Field defaults are set in the parameterless constructor, which every other constructor
        /// chains to first.
        /// </summary>
        bool m_matchCaseEnabled;
        bool m_WholeWordEnabled;
        CyAutoFwkFindReplaceDirection m_direction;
        bool m_searchHiddenEnabled;
        CyAutoFwkFindReplaceUseType m_useType;
        CyAutoFwkCaretValidity m_caretValidity;
        string m_filterList;
        bool m_resultsWindowOneEnabled, m_resultsWindowTwoEnabled, m_fileNamesEnabled,
             m_keepModifiedOpenEnabled, m_includeSubFoldersEnabled;	
        string m_lookInSelection;
		string m_findText, m_replaceText;
        CyAutoFwkFindSearchType m_searchType;
        CyAutoFwkFindReplaceState m_UIState;

        /// <summary>
        /// Holds the FilterList that should be used during Find and Replace
        /// </summary>
        public string FilterList
        {
            get
            {
                return m_filterList;
            }
            set
            {
                m_filterList = value;
            }
        }
        /// <summary>
        /// Property that provides with the decision of whether the Find and
        /// Replace operations should be case sensitive in nature or not.
        /// </summary>
        public bool MatchCaseEnabled
        {
            get
            {
                return m_matchCaseEnabled;
            }
            set
            {
                m_matchCaseEnabled = value;
            }
        }

        /// <summary>
        /// Property that determines whether a find/replace operation should
        /// only match whole words.
        /// </summary>
        public bool WholeWordEnabled
        {
            get
            {
                return m_WholeWordEnabled;
            }
            set
            {
                m_WholeWordEnabled = value;
            }
        }

        /// <summary>
        /// Property that determines the direction of the search. The user is not
        /// allowed to specify a "ALL" option, and would be the one usually selected
        /// when trying to do a Find or Replace All operation.
        /// </summary>
        public CyAutoFwkFindReplaceDirection Direction
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
            }
        }

        /// <summary>
        /// Property that determines whether hidden text should also be searched
        /// for.
        /// </summary>
        public bool SearchHiddenEnabled
        {
            get
            {
                return m_searchHiddenEnabled;
            }
            set
            {
                m_searchHiddenEnabled = value;
            }
        }

        /// <summary>
        /// Determines the use of the find and replace operation. Supporting values
        /// are Literal, Wildcard, and Regular Experessions. Should define how the
        /// subsequent find or find and replace operations should be handled.
        /// </summary>
        public CyAutoFwkFindReplaceUseType UseType
        {
            get
            {
                return m_useType;
            }
            set
            {
                m_useType = value;
            }
        }

        /// <summary>
        /// Should specify how the Find or Replace and Find operations should treat
        /// the current location of the Caret(cursor) in the editor buffer.
        /// </summary>
        public CyAutoFwkCaretValidity ValidCaret
        {
            get
            {
                return m_caretValidity;
            }
            set
            {
                m_caretValidity = value;
            }
        }

        /// <summary>
        /// Property that determines whether Result Window 1 should be used to
        /// display results of Find All or Replace All operations.
        /// </summary>
        public bool ResultsWindowOneEnabled
        {
            get
            {
                return m_resultsWindowOneEnabled;
            }
            set
            {
                m_resultsWindowOneEnabled = value;
            }
        }

        /// <summary>
        /// Property that determines whether Result Window 2 should be used to
        /// display results of Find All or Replace All operations.
        /// </summary>
        public bool ResultsWindowTwoEnabled
        {
            get
            {
                return m_resultsWindowTwoEnabled;
            }
            set
            {
                m_resultsWindowTwoEnabled = value;
            }
        }

        /// <summary>
        /// Determines whether the current filenames or filter should be used.
        /// </summary>
        public bool FileNamesEnabled
        {
            get
            {
                return m_fileNamesEnabled;
            }
            set
            {
                m_fileNamesEnabled = value;
            }
        }

        /// <summary>
        /// Determines whether the currently open documents that have modified
        /// changes should be preserved.
        /// </summary>
        public bool KeepModifiedOpenEnabled
        {
            get
            {
                return m_keepModifiedOpenEnabled;
            }
            set
            {
                m_keepModifiedOpenEnabled = value;
            }
        }

        /// <summary>
        /// Determines whether the search should include subfolders as well when
        /// the filename extensions are supplied.
        /// </summary>
        public bool IncludeSubFoldersEnabled
        {
            get
            {
                return m_includeSubFoldersEnabled;
            }
            set
            {
                m_includeSubFoldersEnabled = value;
            }
        }

        /// <summary>
        /// Directory where the search takes place.
        /// </summary>
        public string LookInSelection
        {
            get
            {
                return m_lookInSelection;
            }
            set
            {
                m_lookInSelection = value;
            }
        }

		/// <summary>
		/// The find string.
		/// </summary>
		public string FindText
		{
			get
			{
				return m_findText;
			}
			set
			{
				m_findText = value;
			}
		}

		/// <summary>
		/// The replace string.
		/// </summary>
		public string ReplaceText
		{
			get
			{
				return m_replaceText;
			}
			set
			{
				m_replaceText = value;
			}
		}

        /// <summary>
        /// Included in CfgEquals, so two configurations that differ only in search type are not
        /// treated as equal.
        /// </summary>
        public CyAutoFwkFindSearchType SearchType 
        {
            get { return m_searchType; }
            set { m_searchType = value; }
        }
        
        /// <summary>
        /// Also compared in CfgEquals. The parameterless constructor leaves it at the enum's zero
        /// value.
        /// </summary>
        public CyAutoFwkFindReplaceState UIState 
        {
            get { return m_UIState; }
            set { m_UIState = value; }
        }

        /// <summary>
        /// Fields not set here, such as the second results window, file names, subfolders,
        /// keep-modified and the filter list, keep the CLR defaults: false, or null for the filter
        /// list.
        /// </summary>
        public CyAutoFwkFindInfo()
        {
            //Set the defaults
            m_matchCaseEnabled = false;
            m_WholeWordEnabled = false;
            m_direction = CyAutoFwkFindReplaceDirection.FORWARD;
            // Hidden text is searched by default, unlike match-case and whole-word, which default
            // to false.
            m_searchHiddenEnabled = true;
            m_useType = CyAutoFwkFindReplaceUseType.LITERAL;
			m_findText = string.Empty;
			m_replaceText = string.Empty;
            // Window one starts enabled so that at least one results window is always enabled by
            // default.
            m_resultsWindowOneEnabled = true;
            m_caretValidity = CyAutoFwkCaretValidity.IGNORECARET;
            m_searchType = CyAutoFwkFindSearchType.QUICK_FIND;
			m_lookInSelection = string.Empty;
        }
        
        /// <summary>
        /// Chains to the parameterless constructor first, so the find and replace text, search type
        /// and results window one keep their defaults.
        /// </summary>
        public CyAutoFwkFindInfo(bool MatchCase, bool WholeWord, CyAutoFwkFindReplaceDirection Direction,
                                    bool SearchHidden, CyAutoFwkFindReplaceUseType UseType, CyAutoFwkCaretValidity ValidCaret, CyAutoFwkFindReplaceState State) :
            this()
        {
            m_matchCaseEnabled = MatchCase;
            m_WholeWordEnabled = WholeWord;
            m_direction = Direction;
            m_searchHiddenEnabled = SearchHidden;
            m_useType = UseType;
            m_caretValidity = ValidCaret;
            m_UIState = State;
        }

        public CyAutoFwkFindInfo(bool MatchCase, bool WholeWord, CyAutoFwkFindReplaceDirection Direction,
                                    bool SearchHidden, CyAutoFwkFindReplaceUseType UseType, CyAutoFwkCaretValidity ValidCaret,
                                    bool ResultsWindowOne, bool ResultsWindowTwo, bool FileNames, bool KeepModifiedOpen,
                                    bool IncludeSubFolders, string FilterList, string LookIn, CyAutoFwkFindReplaceState State) :
            this(MatchCase, WholeWord, Direction, SearchHidden, UseType, ValidCaret, State)
        {
            // Both assignments must come before the check below, which relies on both values
            // already being set.
            m_resultsWindowOneEnabled = ResultsWindowOne;
            m_resultsWindowTwoEnabled = ResultsWindowTwo;
            //if both are set to false, then we revert back to using ResultsWindowOne only.
            if (!m_resultsWindowOneEnabled && !m_resultsWindowTwoEnabled)
                m_resultsWindowOneEnabled = true;

            // filterList and lookIn are stored as given; a null here replaces the empty-string
            // default of m_lookInSelection.
            m_fileNamesEnabled = FileNames;
            m_keepModifiedOpenEnabled = KeepModifiedOpen;
            m_includeSubFoldersEnabled = IncludeSubFolders;
            m_filterList = FilterList;
            m_lookInSelection = LookIn;
        }

        /// <summary>
        /// Determines whether current configuration of the Find and Replace settings
        /// matches with an existing configuration. This can be useful to avoid
        /// duplicate entries or to look for existing configurations before inserting
        /// new ones.
        /// </summary>
        /// <param name="obj">An object containing information on the existing
        /// configuration</param>
        /// <returns>True if the passed object represents the current configuration,
        /// false otherwise.</returns>
        /// <remarks>All settings, including the "find" and "replace" strings,
        /// are compared.</remarks>
        public bool CfgEquals(object obj)
        {
            // A null or a different type yields false rather than throwing.
            CyAutoFwkFindInfo otherInfo = obj as CyAutoFwkFindInfo;
            if (otherInfo != null)
            {
				// Strings are compared by value and case-sensitively. A null FilterList or
				// LookInSelection equals only another null, not string.Empty.
				if (
                    LookInSelection == otherInfo.LookInSelection &&
                    Direction == otherInfo.Direction &&
                    FileNamesEnabled == otherInfo.FileNamesEnabled &&
                    FilterList == otherInfo.FilterList &&
                    FindText == otherInfo.FindText && 
                    IncludeSubFoldersEnabled == otherInfo.IncludeSubFoldersEnabled &&
                    KeepModifiedOpenEnabled == otherInfo.KeepModifiedOpenEnabled &&
                    MatchCaseEnabled == otherInfo.MatchCaseEnabled &&
				    ReplaceText == otherInfo.ReplaceText &&
                    ResultsWindowOneEnabled == otherInfo.ResultsWindowOneEnabled &&
                    ResultsWindowTwoEnabled == otherInfo.ResultsWindowTwoEnabled &&
                    SearchHiddenEnabled == otherInfo.SearchHiddenEnabled &&
                    UseType == otherInfo.UseType &&
                    ValidCaret == otherInfo.ValidCaret &&
                    WholeWordEnabled == otherInfo.WholeWordEnabled &&
                    m_searchType == otherInfo.SearchType &&
                    m_UIState == otherInfo.UIState)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
    }
}
