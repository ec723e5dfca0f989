/*
 * Maps each CyBlockRepTypeEnum value to its file extensions and three flags (universal,
 * implementation, single file) through a static table built once in the static constructor. The
 * enum is treated as single-bit flags: map turns the value 1<<i into table index i+1, reverseMap
 * turns an index back into its value, and index 0 holds a blank row for anything that is not one
 * such bit. Lookups by type index straight into the table, while GetRepType searches it by
 * extension.
 */
using System;

namespace NorleNo.Common.ProjMgmt.Library
{
	public static class CyBlockRepTypeInfo
	{
		public static string GetExtn(CyBlockRepTypeEnum t)
		{
			// The first listed extension is the primary one; a value mapping to index 0 gets the
			// blank row's entry.
			return m_items[map(t)].FileTypes[0];
		}

		public static string[] GetExtns(CyBlockRepTypeEnum t)
		{
			// Returns the table's own array, in the order listed in the static constructor,
			// primary extension first.
			return m_items[map(t)].FileTypes;
		}

		public static CyBlockRepTypeEnum GetRepType(string ext)
		{

			// Look for a match over the first item in the list of file types:
			for (int i = 1; i < NUM_ENUMS; i++)
			{
				// Both passes start at index 1, skipping the blank row, and compare with ordinal,
				// case-sensitive ==. For example ".vhdl" is found in the first pass, ".vhd" only
				// in the second, and ".V" finds nothing.
				if (m_items[i].FileTypes[0] == ext)
				{
					return reverseMap(i);
				}
			}

			// Look for a match over the whole list:
			for (int i = 1; i < NUM_ENUMS; i++)
			{
				foreach (string s in m_items[i].FileTypes)
				{
					if (s == ext)
					{
						return reverseMap(i);
					}
				}
			}

			// No row lists the extension.
			return CyBlockRepTypeEnum.NONE;
		}

		static public bool IsUniversal(CyBlockRepTypeEnum t)
		{
			return m_items[map(t)].IsUniversal;
		}

		static public bool IsImplementation(CyBlockRepTypeEnum t)
		{
			return m_items[map(t)].IsImplementation;
		}

		/// <summary>
		/// Implementations and schematic macros are excludable.
		/// </summary>
		static public bool IsExcludable(CyBlockRepTypeEnum t)
		{
			// The macro row has its implementation flag cleared, so it is named here separately.
			return m_items[map(t)].IsImplementation || t == CyBlockRepTypeEnum.SCHEMATIC_MACRO;
		}

		static public bool IsSingleFile(CyBlockRepTypeEnum t)
		{
			return m_items[map(t)].IsSingleFile;
		}

		private static int map(CyBlockRepTypeEnum e)
		{
			uint val = (uint)e;

			for (int i = 0; i < NUM_ENUMS; ++i)
			{
				// Finds the i whose bit equals the value and returns i+1; a value of 8 gives i=3
				// and index 4. Zero and values with several bits set match no i and fall to index
				// 0.
				int foo = 1 << i;
				if (foo == val)
				{
					return i + 1;
				}
			}
			return 0;
		}

		private static CyBlockRepTypeEnum reverseMap(int i)
		{
			if (i == 0)
				return CyBlockRepTypeEnum.NONE;

			// Inverse of map for indexes 1 and up: index 4 gives 1<<3, which is 8.
			return (CyBlockRepTypeEnum)(1 << (i - 1));
		}

		/// <summary>
		/// One table row: extensions in preference order plus the three flags, fixed when the row
		/// is built.
		/// </summary>
		private class CyBlockRepTypeItem
		{
			internal readonly string[] FileTypes;
			internal readonly bool IsUniversal;
			internal readonly bool IsImplementation;
			internal readonly bool IsSingleFile;

			internal CyBlockRepTypeItem(string[] types, bool isUniversal, bool isImplementation, bool isSingleFile)
			{
				FileTypes = types;
				IsUniversal = isUniversal;
				IsImplementation = isImplementation;
				IsSingleFile = isSingleFile;
			}
		}

		/// <summary>
		/// Count of enum members, which fixes the table size and the loop bounds in map and
		/// GetRepType.
		/// </summary>
		private static readonly int NUM_ENUMS;

		private static readonly CyBlockRepTypeItem[] m_items;

		static CyBlockRepTypeInfo()
		{
			// One slot per member; each row below is placed at map of its type, so the rows can be
			// written in any order.
			NUM_ENUMS = Enum.GetValues(typeof(CyBlockRepTypeEnum)).Length;
			m_items = new CyBlockRepTypeItem[NUM_ENUMS];

			CyBlockRepTypeItem blank = new CyBlockRepTypeItem(
				new string[] { /*NONE*/ String.Empty },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			// The blank row answers every lookup for a value that maps to index 0, with all three
			// flags false.
			m_items[map(CyBlockRepTypeEnum.NONE)] = blank;
			
			CyBlockRepTypeItem symbol = new CyBlockRepTypeItem(
				new string[] { /*SYMBOL*/ ".cysym" },
				true /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.SYMBOL)] = symbol;
			
			CyBlockRepTypeItem schematic = new CyBlockRepTypeItem(
				new string[] { /*SCHEMATIC*/ ".cysch" },
				false /*isUniversal*/,
				true /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.SCHEMATIC)] = schematic;

			// The API row takes its extension from CyPrjMgmtResource.Api rather than a literal,
			// and is the only implementation row not marked single file.
			CyBlockRepTypeItem api = new CyBlockRepTypeItem(
				new string[] { /*API*/ CyPrjMgmtResource.Api },
				false /*isUniversal*/,
				true /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.API)] = api;

			CyBlockRepTypeItem verilog = new CyBlockRepTypeItem(
				new string[] { /*VERILOG*/ ".v", ".verilog", ".vlg" },
				false /*isUniversal*/,
				true/*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.VERILOG)] = verilog;

			CyBlockRepTypeItem vhdl = new CyBlockRepTypeItem(
				new string[] { /*VHDL*/ ".vhdl", ".vhd" },
				false /*isUniversal*/,
				true/*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.VHDL)] = vhdl;

			// With SYMBOL, this is one of the two universal rows; it accepts several document
			// formats, with ".pdf" as primary.
			CyBlockRepTypeItem doc = new CyBlockRepTypeItem(
				new string[] { /*DOCUMENTATION*/ ".pdf", ".htm", ".html", ".xhtml", ".chm" },
				true /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.DOCUMENTATION)] = doc;

			CyBlockRepTypeItem fit = new CyBlockRepTypeItem(
				new string[] { /*UDB*/ ".udb" },
				false /*isUniversal*/,
				true/*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.UDB)] = fit;

			CyBlockRepTypeItem uniprim = new CyBlockRepTypeItem(
				new string[] { /*RESOURCE_COST*/ ".res" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.RESOURCE_COST)] = uniprim;

			CyBlockRepTypeItem primitive = new CyBlockRepTypeItem(
				new string[] { /*PRIMITIVE*/ ".cyprimitive", ".primitive" },
				false /*isUniversal*/,
				true/*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.PRIMITIVE)] = primitive;

			CyBlockRepTypeItem driver = new CyBlockRepTypeItem(
				new string[] { /*DRIVER*/ ".drv", ".driver" },
				false /*isUniversal*/,
				true/*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.DRIVER)] = driver;

			CyBlockRepTypeItem ctl = new CyBlockRepTypeItem(
				new string[] { /*CONTROL_FILE*/ ".ctl" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.CONTROL_FILE)] = ctl;

			CyBlockRepTypeItem other = new CyBlockRepTypeItem(
				new string[] { /*OTHER*/ ".cyarch" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.OTHER)] = other;

			CyBlockRepTypeItem xmlManifest = new CyBlockRepTypeItem(
				new string[] { /*XML_MANIFEST*/ ".xmlManifest" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.XML_MANIFEST)] = xmlManifest;

			// SCHEMATIC_MACRO is neither implementation nor single file, yet IsExcludable still
			// returns true for it.
			CyBlockRepTypeItem _macro = new CyBlockRepTypeItem(
				new string[] { /*SCHEMATIC_MACRO*/ ".cymacro" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.SCHEMATIC_MACRO)] = _macro;

			CyBlockRepTypeItem customizerDll = new CyBlockRepTypeItem(
				new string[] { /*CUSTOMIZER_DLL*/ ".dll" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.CUSTOMIZER_DLL)] = customizerDll;

			CyBlockRepTypeItem customizerSrc = new CyBlockRepTypeItem(
				new string[] { /*CUSTOMIZER_SRC*/ ".cs" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.CUSTOMIZER_SRC)] = customizerSrc;

			CyBlockRepTypeItem customizerResx = new CyBlockRepTypeItem(
				new string[] { /*CUSTOMIZER_RESX*/ ".resx" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				false/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.CUSTOMIZER_RESX)] = customizerResx;

			CyBlockRepTypeItem componentDebug = new CyBlockRepTypeItem(
				new string[] { /*COMPONENT_DEBUG*/ ".cycdx" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.COMPONENT_DEBUG)] = componentDebug;

			CyBlockRepTypeItem customizerImpl = new CyBlockRepTypeItem(
				new string[] { /*CUSTOMIZER_IMPLEMENTATION*/ ".cycustomized" },
				false /*isUniversal*/,
				true /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.CUSTOMIZER_IMPLEMENTATION)] = customizerImpl;

			CyBlockRepTypeItem dmaCapability = new CyBlockRepTypeItem(
				new string[] { /*DMA_CAPABILITY */".cydmacap"},
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.DMA_CAPABILITY)] = dmaCapability;

			// ".dll" is also the primary extension of CUSTOMIZER_DLL, so GetRepType(".dll")
			// returns whichever of the two has the lower bit, since the first pass stops at the
			// lowest index.
			CyBlockRepTypeItem tunerDll = new CyBlockRepTypeItem(
				new string[] { /*TUNER_DLL*/ ".dll", ".exe" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.TUNER_DLL)] = tunerDll;

			CyBlockRepTypeItem stateMap = new CyBlockRepTypeItem(
				new string[] { /*COMPONENT_STATE_MAP*/ ".cystate" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.COMPONENT_STATE_MAP)] = stateMap;

			CyBlockRepTypeItem exclude = new CyBlockRepTypeItem(
				new string[] { /*EXCLUDE*/ ".exclude" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.EXCLUDE)] = exclude;

			// A new enum member enlarges the table through NUM_ENUMS, so it needs its own row
			// placed through map like these.
			CyBlockRepTypeItem sdcFile = new CyBlockRepTypeItem(
				new string[] { /*SDC_FILE*/ ".sdc" },
				false /*isUniversal*/,
				false /*isImplementation*/,
				true/*isSingleFile*/);
			m_items[map(CyBlockRepTypeEnum.SDC_FILE)] = sdcFile;
		}
	}
}
