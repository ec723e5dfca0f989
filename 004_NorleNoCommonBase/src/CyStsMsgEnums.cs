using System;

namespace NorleNo.Common.Base
{
    public enum CyStsMsgFormat
    {
        FILE_LINE_OFFSET = 0,
        FILE_LINE = 1,
        FILE = 2,
        APPLICATION = 3,
        PLAIN = 4,
        NOT_VALID = -1,
    }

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
        NOT_VALID = -1,
    }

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

    public enum CyStsMsgType
    {
        NONE = 0x00,
        ERROR = 0x01,
        WARNING = 0x02,
        INFORMATION = 0x04,
        DEBUG = 0x08,
        LOG = 0x10,
        /// <summary>
        /// The types are bit values that can be OR-combined, although the enum has no Flags
        /// attribute; NOT_VALID (-1) has every bit set.
        /// </summary>
        ALL = ERROR | WARNING | INFORMATION | DEBUG | LOG,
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

    public enum CyPrintStyleLevel
    {
        BOTTOMLINE,
        SUMMARIES,
        DETAILS,
        EVERYTHING,
        MORETHANTHAT,
        DEVICEVIEWERSTYLE,
    }
}
