using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Contains information about a location in source or assembly code
    /// returned from the debug engine.
    /// </summary>
    public class CyReturnedExecLocation
    {
        public readonly string File;        /// Source/assembly file
        public readonly string Path;        /// Relative path to file. Invalid if not source
        public readonly int Line;            /// Line number in source/assembly

        public CyReturnedExecLocation(string file, string path, int line)
        {
            File = file;
            Path = path;
            Line = line;
        }
    }

    /// <summary>
    /// Describes the datatype of a variable. The actual names are more
    /// or less placeholders.
    /// </summary>
    public class CyVariableType
    {
        public enum BaseType
        {
            INTEGER,
            UNSIGNED_INTEGER,
            FLOAT,
            STRING,
            ARRAY,
            STRUCT,
            POINTER,
            OTHER,

            // Names the GDB backend and the radix converter use for the same kinds.
            Signed = INTEGER,
            INT = INTEGER,
            Unsigned = UNSIGNED_INTEGER,
            Double = FLOAT,
            Array = ARRAY,
            Structure = STRUCT,
            Pointer = POINTER,
            Error = OTHER
        }

        public readonly string TypeName;
        public readonly BaseType TypeBase;

        public CyVariableType(string typeName,
            BaseType typeBase)
        {
            TypeName = typeName;
            TypeBase = typeBase;
        }

        /// <summary>
        /// Returns the type name alone, so the category does not appear in text output.
        /// </summary>
        override public string ToString()
        {
            return TypeName;
        }
    }

    /// <summary>
    /// Describes a variable as reported by the debugger.
    /// </summary>
    [DebuggerDisplay("*Name={Name}, *Value={Value}, *NumChildren={Children.Length}")]
    public class CyReturnedVariable
    {
        /// <summary>Automation wrapper over this variable.</summary>
        public NorleNo.JalneMex.ICyAutoDbgVar CreateAutomationProxy()
        {
            return new CyAutoDbgVar(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        public readonly string Name;            /// Display name of variable
        public readonly string BackendName;     /// Backend name of variable
        public readonly CyVariableType Type;    /// Datatype and datatype category of the variable
        public readonly ZalroVioAddress Address; /// Address for variable in target memory
        public readonly CyReturnedVariableType[] Children;  /// If a complex datatype (struct, array, etc) then contains these values
        public readonly bool Editable;          /// Whether or not the value is editable
        public readonly int Size;               /// Size of this type, in the unit size of the CPU's addressable unit
        public string Value { get; set; }       /// The value as a string. 

        /// <summary>
        /// Leaves Address null and Size 0 for variables whose location is not supplied.
        /// </summary>
        public CyReturnedVariable(string name, string beName,
            CyVariableType type, string value,
            CyReturnedVariableType[] children, bool editable) :
            this(name, beName, type, value, children, editable, null, 0)
        {
        }
        /// <summary>
        /// Value stays settable after construction; every other member is fixed here.
        /// </summary>
        public CyReturnedVariable(string name, string beName,
            CyVariableType type, string value,
            CyReturnedVariableType[] children,
            bool editable, ZalroVioAddress addr, int size)
        {
            Name = name;
            BackendName = beName;
            Type = type;
            Value = value;
            Children = children;
            Editable = editable;

            Address = addr;
            Size = size;
        }
    }

    /// <summary>
    /// Describes a breakpoint as reported by the debugger
    /// </summary>
    public class CyReturnedBreakPoint
    {
        /// <summary>
        /// Shared sentinel: empty file and function names, line -1, address 0 and a null tag. The
        /// class does not override equality, so checks against it compare references.
        /// </summary>
        static public readonly CyReturnedBreakPoint DATA_ERROR = new CyReturnedBreakPoint(string.Empty, -1, 0, string.Empty, null);
        public readonly string FileName;                /// Breakpoint in this file
        public readonly int LineNumber;                 /// Breakpoint on this line
        public readonly ulong Address;                  /// Expected value when breakpoint is hit
        public readonly string FunctionName;            /// MAY BE EMPTY Expected value when breakpoint is hit
        public readonly object BackendTag;              /// For use in sending unnormalized data back in(Eg. proxy server's breakpoint indices)

        private CyBreakReason m_reason;
        /// <summary>
        /// Starts as UNKNOWN and is the only member here that can change after construction.
        /// </summary>
        public CyBreakReason Reason
        {
            get { return m_reason; }
            set { m_reason = value; }
        }

        public CyReturnedBreakPoint(string file, int lineno, ulong addr,
            string funcname, object tag)
        {
            FileName = file;
            LineNumber = lineno;
            Address = addr;
            FunctionName = funcname;
            BackendTag = tag;
            m_reason = CyBreakReason.UNKNOWN;
        }
    }

    /// <summary>
    /// Describes a call stack frame as reported by the debug backend.
    /// </summary>
    public class CyCallStack
    {
        /// <summary>
        /// Holds exactly one frame (level 0, empty function name, address 0, no arguments), so code
        /// testing Length sees 1, not 0.
        /// </summary>
        public readonly static CyCallStack[] EMPTY =
        {
            new CyCallStack(0, "", 0, new CyReturnedValueType[0])
        };

        public readonly int Level;                  /// frame's level
        public readonly string FileName;            /// source filename for the frame. Optional - may be empty
        public readonly string FullName;            /// full filename for the frame. Optional - may be empty
        public readonly uint LineNumber;            /// source line for the frame. Optional - may be 0
        public readonly ulong Address;              /// Current exec location in the frame
        public readonly string Function;            /// Name of the function, or in the case of global scope, the name of the file
        /// <summary>
        /// Unlike the other members this is a writable field, so the non-null guarantee holds only
        /// at construction.
        /// </summary>
        public CyReturnedValueType[] Arguments;     /// arguments to the function that created this frame

        public CyCallStack(int level, string func, ulong addr, CyReturnedValueType[] args) :
            this(level, func, addr, string.Empty, string.Empty, 0, args)
        {
        }

        public CyCallStack(int level, string func, ulong addr, string filename, string fullname, uint line, CyReturnedValueType[] args)
        {
            Level = level;
            Function = func;
            Address = addr;
            FileName = filename;
            FullName = fullname;
            LineNumber = line;
            // A null argument list becomes an empty array, so callers can iterate without a null
            // check right after construction.
            Arguments = args != null ? args : new CyReturnedValueType[0];
        }
    }

    /// <summary>
    /// Encapsulates all the callstack info return by a stackwalk
    /// </summary>
    public class CyReturnedCallStack
    {
        public readonly CyCallStack[] CallStack;

        /// <summary>
        /// The array is kept by reference, so later changes to it by the caller show through
        /// CallStack.
        /// </summary>
        public CyReturnedCallStack(CyCallStack[] stack)
        {
            ValidateCallstack(stack);
            CallStack = stack;
        }

        private void ValidateCallstack(CyCallStack[] stack)
        {
            for (int i = 0; i < stack.Length; ++i)
            {
            }
        }
    }

    public class CyReturnedData
    {
        public readonly string Data;    /// Return data as text in a context-free format. Ie, not a byte array.

        public CyReturnedData(string data)
        {
            Data = data;
        }
    }

    [DebuggerDisplay("Address={Address}, Instruction={Instruction}, Function={Function}, Offset={Offset}")]
    public class CyAsmInstr
    {
        public readonly ulong Address;              /// Address of instruction
        public readonly string Function;            /// Name of containing function
        public readonly int Offset;                 /// Offset from function's entry point
        public readonly string Instruction;         /// Textual representation of instruction
        public readonly Byte[] Code;                /// Opcode/binary representation of instruction

        public CyAsmInstr(ulong address, string function, int offset,
            string instruction, Byte[] code)
        {
            Address = address;
            Function = function;
            Offset = offset;
            Instruction = instruction;
            Code = code;
        }
    }

    [DebuggerDisplay("Address={Address}, File={File}, Line={Line}")]
    public class QualaTecLine : IComparable
    {
        public readonly string File;
        public readonly int Line;
        public readonly ulong Address;

        public QualaTecLine(string file, int line, ulong address)
        {
            File = file;
            Line = line;
            Address = address;
        }

        /// <summary>
        /// Orders by Line only; File and Address are ignored, so lines from different files
        /// interleave by number. A null argument sorts before this instance, and any argument that
        /// is not a QualaTecLine throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (object.ReferenceEquals(obj, null))
            {
                return 1;
            }
            QualaTecLine val = (QualaTecLine)obj;
            return Line.CompareTo(val.Line);
        }
    }

    /// <summary>
    /// Encapsulates the asm instructions + source lines requested by the debugger.
    /// Both arrays are ordered by instruction address and there is a one to many
    /// mapping for source lines to asm instructions.
    /// 
    /// Size of arrays should differ, but is not guaranteed
    /// </summary>
    [DebuggerDisplay("*Lines={Lines.Length}, *Assembly={Assembly.Length}")]
    public class CyReturnedDisassembly
    {
        private QualaTecLine[] m_lines;
        /// <summary>
        /// Lines can be replaced after construction, Assembly cannot.
        /// </summary>
        public QualaTecLine[] Lines { get { return m_lines; } set { m_lines = value; } }

        private CyAsmInstr[] m_asm;
        public CyAsmInstr[] Assembly { get { return m_asm; } }

        /// <summary>
        /// Both arrays are stored as given; nothing here enforces the ordering or
        /// line-to-instruction mapping described above.
        /// </summary>
        public CyReturnedDisassembly(QualaTecLine[] lines, CyAsmInstr[] asm)
        {
            m_lines = lines;
            m_asm = asm;
        }
    }

    public class CyReturnedVariableList
    {
        public readonly string[] Variables;

        public CyReturnedVariableList(string[] l)
        {
            Variables = l;
        }
    }

    [DebuggerDisplay("Space={Space.Name} Addr={Address} Size={Data.Length}")]
    public class CyReturnedMemory
    {
        public readonly CyAddressSpace Space;       /// Address space of the data
        public readonly ulong Address;              /// Address of first unit
        public readonly Byte[] Data;                /// Units of returned data

        /// <summary>
        /// Address names the first unit; Data.Length is the count returned, which the debugger
        /// display shows as Size.
        /// </summary>
        public CyReturnedMemory(CyAddressSpace space, ulong addr, Byte[] data)
        {
            Space = space;
            Address = addr;
            Data = data;
        }
    }

    public class CyReturnedRegisters
    {
        public readonly CyPair<CyRegister, UInt32>[] Registers;   /// Encapsulated CyRegister and the value of the register

        public CyReturnedRegisters(CyPair<CyRegister, UInt32>[] r)
        {
            Registers = r;
        }
    }

    public class CyReturnedValueType
    {
        public readonly string Expression;                  // What's being evaluated
        public readonly string Value;                       // The value as a string
        public readonly string Type;                        // The type information

        public readonly bool Editable;                      // Whether or not the value is editable
        public readonly int Size;                           // The returned size of the datatype
        public readonly string Address;                     // The returned address for the datatype
        public readonly CyReturnedVariableType[] Components;    // Child components

        /// <summary>
        /// Uses an empty address, size 0 and an empty component array.
        /// </summary>
        public CyReturnedValueType(string expr, string value, string type,
            bool editable) :
            this(expr, value, type, editable, "", 0, new CyReturnedVariableType[0])
        {
        }

        /// <summary>
        /// Components are stored as passed, with no null substitution as CyCallStack does for its
        /// arguments.
        /// </summary>
        public CyReturnedValueType(string expr, string value, string type,
            bool editable, CyReturnedVariableType[] components) :
            this(expr, value, type, editable, "", 0, components)
        {
        }

        public CyReturnedValueType(string expr, string value, string type,
            bool editable, string addr, int size, CyReturnedVariableType[] components)
        {
            Expression = expr;
            Value = value;
            Type = type;
            Editable = editable;
            Address = addr;
            Size = size;
            Components = components;
        }
    }

    /// <summary>
    /// Event args for when we receive data from the 
    /// debug backend about a breakpoint(s). 
    /// </summary>
    public class CyBreakpointEventArgs : EventArgs
    {
        /// <summary>
        /// Breakpoint which has been changed
        /// </summary>
        public readonly CyBreakpoint Breakpoint;

        /// <summary>
        /// Determines whether this is adding/removing/changing a breakpoint
        /// </summary>
        public readonly CyBreakpointChangeType Change;

        /// <summary>
        /// Error message, if any
        /// </summary>
        public readonly CyErr Err;

        /// <summary>
        /// Create an event denoting a change for bpt
        /// 
        /// NOTE: bpt may have a null value, if it hasn't been
        /// mapped yet by the debug backend
        /// </summary>
        /// <param name="bpt"></param>
        /// <param name="change"></param>
        public CyBreakpointEventArgs(CyBreakpoint bpt, CyBreakpointChangeType change)
            :this(bpt, change, CyErr.Ok)
        {
        }

        /// <summary>
        /// The two-argument overload supplies CyErr.Ok; bpt may still be null as noted above.
        /// </summary>
        public CyBreakpointEventArgs(CyBreakpoint bpt, CyBreakpointChangeType change, CyErr err)
        {
            Breakpoint = bpt;
            Change = change;
            Err = err;
        }
    }

    /// <summary>
    /// Used to notify any cacher that a piece of memory has changed. The meaning of the memory location is backend
    /// dependant, the caller may need to compose more info in order to completely define "what" is being updated
    /// </summary>
    public class CyChangedMemoryEventArgs : EventArgs
    {
        /// <summary>
        /// The location that has changed
        /// </summary>
        public readonly IEnumerable<Cache.CyMemoryLocation> Locations;

        /// <summary>
        /// The sequence is stored as given; if it is a deferred query, every reader that enumerates
        /// it runs it again.
        /// </summary>
        public CyChangedMemoryEventArgs(IEnumerable<Cache.CyMemoryLocation> locations)
        {
            Locations = locations;
        }
    }

    /// <summary>
    /// Event args for when a cache was changed. The meaning of the location is dependant on the cache type
    /// </summary>
    public class CyCacheChangedEventArgs<T> : EventArgs where T : Cache.ICyCacheLocation<T>
    {
        public readonly IEnumerable<T> Locations;

        /// <summary>
        /// Same storage rule as CyChangedMemoryEventArgs, typed by the cache location kind.
        /// </summary>
        public CyCacheChangedEventArgs(IEnumerable<T> locations)
        {
            Locations = locations;
        }
    }

    public class CyLogChangedEventArgs : EventArgs
    {
        public readonly string NewText;
        public readonly bool Response;

        public CyLogChangedEventArgs(string newText, bool response)
        {
            NewText = newText;
            Response = response;
        }
    }

    public class CyTargetChangedEventArgs : EventArgs
    {
        public readonly Extensions.Debugger.ICySupportedTarget NewTarget;
        public readonly Extensions.Debugger.ICySupportedTarget OldTarget;

        /// <summary>
        /// OldTarget may be null; CySwvDataView passes null on its first call to attach to the
        /// current target.
        /// </summary>
        public CyTargetChangedEventArgs(Extensions.Debugger.ICySupportedTarget newTarget, Extensions.Debugger.ICySupportedTarget oldTarget)
        {
            NewTarget = newTarget;
            OldTarget = oldTarget;
        }
    }
}
