/*
 * Plain data holders for a component instance's debug view: registers and memories that each
 * record the address space they belong to, and an instance tree with a short name, a full name and
 * child instances. CyComponentMemoryProvider finds memories by their Space field.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Extensions.Components
{
	public class CyComponentRegister : CyRegister
	{
		public readonly CyAddressSpace Space;

		public CyComponentRegister(string baseName, string name, uint offset, uint bitWidth, CyDictionary<string, CyRegField> fields, string desc, CyAddressSpace space)
			: base(baseName, name, offset, bitWidth, fields, desc, false)
		{
			Space = space;
		}
	}

	public class CyComponentMemory : CyMemory
	{
		/// <summary>
		/// CyComponentMemoryProvider picks the memory whose Space equals the requested space, so
		/// this field decides which memory a request reaches.
		/// </summary>
		public readonly CyAddressSpace Space;

		public CyComponentMemory(string baseName, string name, uint offset, uint size, uint bitWidth, string desc, CyAddressSpace space)
			: base(baseName, name, offset, size, bitWidth, desc, false)
		{
			Space = space;
		}
	}

	public class CyComponentInst
	{
		private CyComponentRegister[] m_registers;

		public CyComponentRegister[] Registers { get { return m_registers; } }

		private CyComponentMemory[] m_memories;
		public CyComponentMemory[] Memories { get { return m_memories; } }

		public readonly CyComponentInst[] Children;

        public readonly string Name;
        public readonly string FullName;

        /// <summary>
        /// The arrays are stored as given, not copied, so a caller that still holds them will see
        /// any later changes through these members.
        /// </summary>
        public CyComponentInst(string fullName, string name, CyComponentRegister[] registers, CyComponentMemory[] memories, CyComponentInst[] children)
		{
            Name = name;
            FullName = fullName;
			m_registers = registers;
			m_memories = memories;
			Children = children;
		}
	}
}
