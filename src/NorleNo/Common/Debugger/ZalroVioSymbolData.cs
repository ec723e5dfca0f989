/*
 * Holds an immutable symbol record: name, type, scope, address and size, each assigned once in the
 * constructor.
 */
using System.Diagnostics;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The debugger shows only Name for each instance.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class ZalroVioSymbolData
    {
        public readonly string Name;
        public readonly string Type;
        public readonly string Scope;
        public readonly ulong Addr;
        public readonly ulong Size;

        public ZalroVioSymbolData(string name, string type, string scope, ulong addr, ulong size)
        {
            Name = name;
            Type = type;
            Scope = scope;
            Addr = addr;
            Size = size;
        }
    }
}
