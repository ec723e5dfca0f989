/*
 * Enums for red-black node colours, register access kinds, serialization modes and model refresh
 * reasons, several with alias names that share values.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    internal enum CyRBNodeColor
    {
        BLACK,
        RED,
    }

    [Guid("0DA96E3B-0964-448c-8D0F-9F8CB16C76E0")]
    [CyTypeMapper]
    public enum CyRegisterAccess
    {
        R,
        W,
        RW,
        RCLR,
        RCLRW,
        RWCLR,
        RWOCLR,
        RWOSET,
        RWZCLR,
        // Other names in use for the same kinds of access.
        READ = R, WRITE = W, READ_WRITE = RW, READ_CLR = RCLR, READ_WRITE_W1_CLR = RWOCLR, READ_WRITE_1_SET = RWOSET,
        /// <summary>
        /// Explicit values 100 to 102 lie above R through RWZCLR, which run 0 to 8, so they don't
        /// collide.
        /// </summary>
        READ_WRITE_W1 = 100,
        READ_WRITE_1_SHADOW = 101,
        READ_WRITE_SET_CLR = 102,
        WriteOnly = W, ReadWrite = RW, W1ToSet = RWOSET, W1ToClear = RWOCLR, rw = RW, w = W,
    }

    public enum CySerializationMode
    {
        STANDARD,
        USER,
        ZZZ,
        // Other names in use: the descriptor modes and where custom data is saved.
        Normal = STANDARD,
        /// <summary>
        /// Implicit numbering resumes after Normal (0): Both is 1 like USER, Write 2 like ZZZ,
        /// PerInstance 3.
        /// </summary>
        Both,
        Write,
        PerInstance,
        XML = USER,
        Xml = XML,
        Global = USER,
        LOCALONLY = USER,
        External = USER,
        OutputOnly = USER,
        SaveUser = USER,
    }

    /// <summary>
    /// Flags: members combine with |; aliases reuse bits, while ModelChanged through UserInput take
    /// new bits 0x40 to 0x800.
    /// </summary>
    [Flags]
    public enum CySsModelRefreshReasons
    {
        NONE = 0x00,
        BGE_UPDATE = 0x01,
        POSSIBLE_SYMBOL_CHANGE = 0x02,
        DESIGN_TYPE_CACHE_CHANGE = 0x04,
        DWR_CHANGE = 0x08,
        DEVICE_CHANGE = 0x10,
        CUSTOMIZER_CHANGED = 0x20,
        // Other names in use.
        DWR_UPDATE = DWR_CHANGE, CUSTOMIZER_REBUILT = CUSTOMIZER_CHANGED, ElaborationDone = BGE_UPDATE, SYMBOL_SOURCE = POSSIBLE_SYMBOL_CHANGE, SYMBOL_USERS = POSSIBLE_SYMBOL_CHANGE, SYMBOL_DEVELOPERS = POSSIBLE_SYMBOL_CHANGE,
        DESIGN_CHANGED = DESIGN_TYPE_CACHE_CHANGE,
        ModelChanged = 0x40,
        COMPONENT_SEC_PATH = 0x80,
        SecurePathChanged = 0x100,
        SETTINGS_FILE_CHANGED = 0x200,
        SOURCE = 0x400,
        UserInput = 0x800,
    }
}
