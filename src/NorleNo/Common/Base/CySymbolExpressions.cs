/*
 * Value kinds for expression items, and a string-type set that lacks ENUM, ERROR, STRING and the
 * 64-bit kinds but adds OTHER.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This indicates the storage for integer and floating point types
    /// </summary>
    [Guid("2B2080E4-85F1-4e8c-B8C2-A707460BAB09")]
    [CyTypeMapper]
    public enum CyExprKind
    { 
        BOOL, 
        ENUM, 
        ERROR, 
        FLOAT,
        INT8, 
        UINT8, 
        INT16, 
        UINT16, 
        INT, 
        INT32, 
        UINT32,
        STRING,
        /// <summary>
        /// INT64 and UINT64 take values 12 and 13, after STRING.
        /// </summary>
        INT64,
        UINT64,
    };

    public enum CyExprStringType
    {
        BOOL,
        FLOAT,
        INT8,
        UINT8,
        INT16,
        UINT16,
        INT,
        INT32,
        UINT32,
        OTHER
    };
}
