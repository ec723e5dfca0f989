/*
 * Defines the enums of status messages: their display format, level, notice reasons, lifecycle
 * status, type, visibility, arbitration and print style. Most members carry many alias names that
 * share one value. Format, level, status, type and visibility also add NOT_VALID as -1, outside
 * their normal range.
 */
using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Five values, 0 to 4; every alias maps to one of them.
    /// </summary>
    public enum CyStsMsgFormat
    {
        FILE_LINE_OFFSET = 0,
        FILE_LINE = 1,
        FILE = 2,
        APPLICATION = 3,
        PLAIN = 4,
        // The names below are the other spellings the message catalogues use for the values above.
        SRCLOC = FILE_LINE_OFFSET, LOC_PROV_BASED = FILE_LINE_OFFSET, FORMAT_WITH_DOCLOC = FILE_LINE_OFFSET, SUM_MSG_LOC = FILE_LINE_OFFSET, XMLLOC = FILE_LINE_OFFSET, TEXT_1_CLOC = FILE_LINE_OFFSET,
        LINE_LOC = FILE_LINE, FILE_AND_LINE = FILE_LINE, Line = FILE_LINE, SHORT = FILE_LINE,
        PATH = FILE, SUMMARY_FILE = FILE, SrcFileDesc = FILE, FmtSF = FILE, CMSG_FMT_TEXT_AND_FILE_PATH = FILE,
        CMSG_FMT_TEXT_AND_APP_NAME = APPLICATION, FmtSA = APPLICATION, LONG = APPLICATION, DEVELOPMENT = APPLICATION,
        ALL = PLAIN, CMSG_FMT_SETTING = PLAIN, CYMSG_NO_SRCFILE = PLAIN, CYMSG_NO_SRCLOCPROVIDED = PLAIN, DescOnly = PLAIN, FmtS = PLAIN, LONG_NOSRCLOC = PLAIN, MESSAGE_DETAIL = PLAIN, MESSAGE_LOG = PLAIN, MSGID_DESC = PLAIN, NONE = PLAIN, SUMMARY = PLAIN, SUMMARY_ONLY = PLAIN, TEXT = PLAIN, TEXT_VALID_LINK_VALID = PLAIN, TYPE_qXsXq = PLAIN, VALID_LINK_VALID_DETAILS = PLAIN,
        NOT_VALID = -1,
    }

    /// <summary>
    /// ERROR is 0, and the aliases put warnings at 1 and information at 2, so numbers rise from the
    /// error end toward ALL and Max at 9.
    /// </summary>
    public enum CyStsMsgLevel
    {
        LEVEL_0 = 0,
        LEVEL_1 = 1,
        LEVEL_2 = 2,
        LEVEL_3 = 3,
        LEVEL_4 = 4,
        LEVEL_5 = 5,
        LEVEL_6 = 6,
        LEVEL_7 = 7,
        LEVEL_8 = 8,
        LEVEL_9 = 9,
        // The names below are the other spellings the message catalogues use for the values above.
        ERROR = LEVEL_0, CYSMSG_ERROR = LEVEL_0, CY_STS_ERROR = LEVEL_0, CMSG_LEVEL_ERROR = LEVEL_0, CYSTS_EVENTLEVEL_ERROR = LEVEL_0, CY_STS_MSG_ERROR = LEVEL_0, LEV_ERROR = LEVEL_0, CRITICAL = LEVEL_0, INTERNALERROR = LEVEL_0, L0 = LEVEL_0,
        LEV_WARNING = LEVEL_1, CYSTS_EVENTLEVEL_WARNING = LEVEL_1,
        NORMAL = LEVEL_2, Normal = LEVEL_2, Norm = LEVEL_2, Standard = LEVEL_2, NOTICE = LEVEL_2, INFORMATION = LEVEL_2, INFO = LEVEL_2, Info = LEVEL_2, CYSTS_EVENTLEVEL_INFO = LEVEL_2, CMSG_LEVEL_TIP = LEVEL_2,
        L5 = LEVEL_5, STS_MSG_LEVEL_5 = LEVEL_5,
        EXPERT = LEVEL_7,
        CY_STS_MSG_LEVEL_DEBUGGER = LEVEL_8,
        ALL = LEVEL_9, All = LEVEL_9, EL_All = LEVEL_9, Max = LEVEL_9,
        /// <summary>
        /// NOT_VALID is -1, below every real level, so a test such as level &lt;= LEVEL_2 is also
        /// true for it.
        /// </summary>
        NOT_VALID = -1,
    }

    /// <summary>
    /// Bit flags that combine; each base reason has its own bit, and the aliases reuse those bits.
    /// </summary>
    [Flags]
    public enum CyStsMsgNoticeReasons
    {
        GDE = 0x1,
        Build = 0x2,
        BGE = 0x4,
        DWR = 0x8,
        Flow = 0x10,
        AutoDevSel = 0x20,
        BGE_MGMT = 0x40,
        PinGuidance = 0x80,
        Programming = 0x100,
        // The names below are the other spellings the message catalogues use for the values above.
        Elaboration = BGE,
        BackgroundElaboratorCrash = BGE_MGMT,
        DWR_UPDATE = DWR,
        POST_SAVE = GDE, ModelChanged = GDE,
        BuildComplete = Build,
        CommunicationComponentLoaded = Programming,
        /// <summary>
        /// All works out to 0x1BF: 0x3F for the first six reasons plus 0x80 and 0x100, so the bits
        /// from 0x200 to 0x1000 are outside All as well.
        /// </summary>
        STORED_ON_PROJECT_EXIT = 0x200,
        InstancesChanged = 0x400,
        ExplicitRequest = 0x800,
        CYSTSMSGNOTICEREASON_COMPONENT_GENERATION = 0x1000,
        /// <summary>
        /// BGE_MGMT is not part of All.
        /// </summary>
        All = GDE | Build | BGE | DWR | Flow | AutoDevSel | PinGuidance | Programming,
    }

    public enum CyStsMsgStatus
    {
        ACTIVE = 0,
        DEPRECATED = 1,
        REMOVED = 2,
        NOT_VALID = -1,
    }

    /// <summary>
    /// Bits run from ERROR at 1 to LOG at 16, so ALL is 0x1F, or 31.
    /// </summary>
    public enum CyStsMsgType
    {
        NONE = 0x00,
        ERROR = 0x01,
        WARNING = 0x02,
        INFORMATION = 0x04,
        DEBUG = 0x08,
        LOG = 0x10,
        // The names below are the other spellings the message catalogues use for the values above.
        Error = ERROR, tERROR = ERROR, MSG_ERROR = ERROR, MSG_FAIL = ERROR, MSG_CRITICAL = ERROR, STS_MSG_TYPE_ERR = ERROR, CY_STS_MSG_TYPE_ERROR = ERROR, CY_STS_ERR_MSG = ERROR, CYSTSMSGTYPE_ERROR = ERROR, FORCE_ERROR = ERROR, NonModalError = ERROR, REGULAR_FAILED_SUMMARY = ERROR,
        Warning = WARNING, tWARNING = WARNING, MSG_WARNING = WARNING, STS_MSG_TYPE_WARN = WARNING, CY_STS_MSG_TYPE_WARNING = WARNING, CY_STS_SOME_WARNING_MSG = WARNING, CY_STS_INTERNAL_WARN = WARNING, CRITICAL_WARNING = WARNING, WARNING_DIALOG = WARNING, FORCE_WARNING = WARNING, Exclamation = WARNING,
        DEBUG_TO_FILE = DEBUG, CYSMSG_TRACE = DEBUG, CY_STS_MSG_TYPE_DEBUGGER = DEBUG,
        /// <summary>
        /// OK is the LOG bit, 0x10, not INFORMATION.
        /// </summary>
        OK = LOG,
        None = NONE, Undefined = NONE,
        INFO = INFORMATION, Info = INFORMATION, tINFO = INFORMATION, INFORMATIONAL = INFORMATION, Inform = INFORMATION, Informative = INFORMATION, MSG_INFO = INFORMATION, STS_MSG_TYPE_INFO = INFORMATION, CY_STS_INFO = INFORMATION, NOTE = INFORMATION, Note = INFORMATION, NOTICE = INFORMATION, STS_MSG_TYPE_NOTE = INFORMATION, FORCE_NOTE = INFORMATION, CYSTSMSGTYPE_NOTICE = INFORMATION, INTERACTIVE = INFORMATION, DEFAULT = INFORMATION, Default = INFORMATION, MESSAGE_BOX = INFORMATION, MESSAGE_BOXOC = INFORMATION, MESSAGE_BOXONCE = INFORMATION, CMSG_TYPE_MESSAGE_BOX = INFORMATION, CY_STS_MSG_TYPE_MESSAGE_BOX = INFORMATION, CYSMSG_POPUP = INFORMATION, CYSMSG_DIALOG = INFORMATION, CYSMSG_DROPDOWN = INFORMATION, QUESTION = INFORMATION, Question = INFORMATION, Confirm = INFORMATION, CMSG_TYPE_CONFIRM_QUERY = INFORMATION, CY_STS_MSG_TYPE_CONFIRM = INFORMATION, CYSTS_EVENTTYPE_QUESTION = INFORMATION, MSGYN = INFORMATION, YESNO = INFORMATION, STS_MSG_TYPE_REQ = INFORMATION, CY_STS_MSG_TYPE_OK = INFORMATION, CY_STS_MSG_TYPE_CANCEL = INFORMATION, CYSTS_EVENTTYPE_UNSPECIFIED = INFORMATION, CMSG_TYPE_TIP = INFORMATION, NO_HINT = INFORMATION, PERMANENT = INFORMATION, ONGOING = INFORMATION, MODIFIED = INFORMATION, REGULAR_BUILD_SUMMARY = INFORMATION,
        /// <summary>
        /// The types are bit values that can be OR-combined, although the enum has no Flags
        /// attribute; NOT_VALID (-1) has every bit set.
        /// </summary>
        ALL = ERROR | WARNING | INFORMATION | DEBUG | LOG,
        AllMsg = ALL, ST_All = ALL,
        /// <summary>
        /// NOT_VALID is -1 with all bits set, so a bit test such as (type &amp; ERROR) != 0 is also
        /// true for it.
        /// </summary>
        NOT_VALID = -1,
    }

    public enum CyStsMsgVisibilty
    {
        PUB = 0,
        INTERNAL = 1,
        NOT_VALID = -1,
    }

    public enum CyMessageArbitrationOption
    {
        AllowOne,
        AllowMany,
        ExpectOne,
        ExpectAtLeastOne,
    }

    /// <summary>
    /// Values follow declaration order: BOTTOMLINE to DEVICEVIEWERSTYLE are 0 to 5, and the second
    /// list runs from NONE at 6 to DUMP at 27, so NONE compares greater than DEVICEVIEWERSTYLE.
    /// </summary>
    public enum CyPrintStyleLevel
    {
        BOTTOMLINE,
        SUMMARIES,
        DETAILS,
        EVERYTHING,
        MORETHANTHAT,
        DEVICEVIEWERSTYLE,
        // The levels the printers use, from least to most detail.
        NONE,
        TERSEST,
        MINIMUM,
        JUST_IDS,
        Id,
        LOW,
        TERSE,
        TERSE_MEM,
        SHORT,
        USER,
        NORMAL,
        MEDIUM,
        FAIRLY_VERBOSE,
        AddressingModes,
        VERBOSE,
        HIGH,
        /// <summary>
        /// Full and FULL are separate members, 22 and 23, not aliases of each other.
        /// </summary>
        Full,
        FULL,
        EquivClassDetail,
        VERY_VERBOSE,
        REALLY_VERBOSE,
        DUMP,
    }
}
