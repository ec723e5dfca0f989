/*
 * Maps each representation type flag to a table row listing its accepted file extensions and
 * whether the type counts as implementation and as single-file. map turns a single-bit flag 1<<i
 * into row i+1 and any other value into row 0, and reverseMap does the reverse, so the rows must
 * follow the bit order of the flags. CyComponent uses IsSingleFile to choose between main and
 * alternate representations, and IsExcludable to hide files once a component is excluded.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library
{
    public static class CyComponentRepTypeInfo
    {
        /// <summary>
        /// Counts every declared enum value, NONE included. It bounds the loops in map and
        /// GetRepType, so GetRepType never reaches a row whose index is at or beyond this count.
        /// </summary>
        private static readonly int NUM_ENUMS = Enum.GetValues(typeof(CyComponentRepTypeEnums)).Length;

        /// <summary>
        /// One table row: the extensions, with the primary one first, and the two flags read by
        /// IsImplementation, IsExcludable and IsSingleFile.
        /// </summary>
        private class CyComponentRepTypeItem
        {
            internal readonly string[] FileTypes;
            internal readonly bool IsImplementation;
            internal readonly bool IsSingleFile;
            internal CyComponentRepTypeItem(string[] types, bool isImplementation, bool isSingleFile)
            {
                FileTypes = types;
                IsImplementation = isImplementation;
                IsSingleFile = isSingleFile;
            }
        }

        /// <summary>
        /// Row k serves the flag 1&lt;&lt;(k-1), and row 0 serves NONE and any value that is not a
        /// single bit. Inserting or moving a row therefore shifts the type of every row after it.
        /// </summary>
        private static readonly CyComponentRepTypeItem[] m_items =
        {
            //NONE
            new CyComponentRepTypeItem(new string[]{string.Empty}, false, false),
            //SYMBOL
            new CyComponentRepTypeItem(new string[]{".cysym"}, false, true),
            //SCHEMATIC
            new CyComponentRepTypeItem(new string[]{".cysch"}, true, true),
            //API
            new CyComponentRepTypeItem(new string[]{CyPrjMgmtResource.Api}, true, false),
            //VERILOG
            new CyComponentRepTypeItem(new string[]{".v", ".verilog", ".vlg"}, true, true),
            //VHDL
            new CyComponentRepTypeItem(new string[]{".vhdl", ".vhd"}, true, true),
            //DOCUMENTATION
            new CyComponentRepTypeItem(new string[]{".pdf", ".htm", ".html", ".xhtml", ".chm"}, false, true),
            //UDB
            new CyComponentRepTypeItem(new string[]{".cyudb"}, true, true),
            //RESOURCE_COST
            new CyComponentRepTypeItem(new string[]{".res"}, false, true),
            //PRIMITIVE
            new CyComponentRepTypeItem(new string[]{".cyprimitive", ".primitive"}, true, true),
            //DRIVER
            new CyComponentRepTypeItem(new string[]{".drv", ".driver"}, true, true),
            //CONTROL_FILE
            new CyComponentRepTypeItem(new string[]{".ctl"}, false, true),
            //DEVICE
            new CyComponentRepTypeItem(new string[]{".cyarch"}, false, false),
            //XML_MANIFEST
            new CyComponentRepTypeItem(new string[]{".xmlManifest"}, false, true),
            //SCHEMATIC_MACRO
            new CyComponentRepTypeItem(new string[]{".cymacro"}, false, false),
            new CyComponentRepTypeItem(new string[]{".dll"}, false, false),
            //CUSTOMIZER_SRC
            new CyComponentRepTypeItem(new string[]{".cs"}, false, false),
            //CUSTOMIZER_RESX
            new CyComponentRepTypeItem(new string[]{".resx"}, false, false),
            //CUSTOMIZER_DEF
            new CyComponentRepTypeItem(new string[]{".cycdx"}, false, true),
            //Design Checkout Component Fragment
            new CyComponentRepTypeItem(new string[]{".cycustomized"}, true, true),
            //CYDMACAP_CAMERA
            new CyComponentRepTypeItem(new string[]{".cydmacap"}, false, true),
            // SOFTWARE_PROGRAM
            new CyComponentRepTypeItem(new string[] {".dll", ".exe"}, false, true),
            // COMPONENT_STATE
            new CyComponentRepTypeItem(new string[]{".cystate"}, false, true),
            // EXCLUDE
            new CyComponentRepTypeItem(new string[]{".exclude"}, false, true),
            // SDC
            new CyComponentRepTypeItem(new string[]{".sdc"}, false, true),
            // LIBRARY
            (new CyComponentRepTypeItem(new string[]{ ".a" ,".lib"}, true, false)),
            new CyComponentRepTypeItem(new string[]{".cypatch"}, false, true)
            
        };
        public static string GetFileExtension(CyComponentRepTypeEnums t)
        {
            // Returns only the primary extension, so for VHDL this is .vhdl and never .vhd.
            return m_items[map(t)].FileTypes[0];
        }

		public static string[] GetFileExtensions(CyComponentRepTypeEnums t)
		{
			return m_items[map(t)].FileTypes;
		}
		
		public static CyComponentRepTypeEnums GetRepType(string ext)
        {
            // The first pass matches primary extensions only. An extension that leads several rows
            // resolves to the earliest one, so .dll gives the unlabeled row after SCHEMATIC_MACRO
            // rather than SOFTWARE_PROGRAM.
            for(int i = 1;i < NUM_ENUMS;++i)
                if(m_items[i].FileTypes[0] == ext)
                    return reverseMap(i);
            // The second pass accepts secondary extensions: .vhd yields VHDL and .exe yields
            // SOFTWARE_PROGRAM. Matching uses ==, so the case must agree exactly.
            for(int i = 1;i < NUM_ENUMS;++i)
                foreach(string s in m_items[i].FileTypes)
                    if(s == ext)
                        return reverseMap(i);
            // Unmatched extensions give NONE, and so do case variants such as .VHD.
            return CyComponentRepTypeEnums.NONE;
        }

        /// <summary>
        /// Indicates whether a given representation type contains source code
        /// </summary>
        public static bool IsImplementation(CyComponentRepTypeEnums t)
        {
            return m_items[map(t)].IsImplementation;
        }

        public static bool IsExcludable(CyComponentRepTypeEnums t)
        {
            // A type is excludable if it is an implementation type or a schematic macro. For these
            // types, CyComponent.GetRepresentation returns null once the component is excluded.
            return m_items[map(t)].IsImplementation || t == CyComponentRepTypeEnums.SCHEMATIC_MACRO;
        }

        /// <summary>
        /// Indicates whether a given representation type doesn't have alternatives.
        /// </summary>
        public static bool IsSingleFile(CyComponentRepTypeEnums t)
        {
            // When this is false, CyComponent.SetRepresentation sends every later file of the type
            // to the alternates. When it is true, a later file named after the component takes the
            // main slot.
            return m_items[map(t)].IsSingleFile;
        }
        /// <summary>
        /// Handles flag to index conversion.
        /// </summary>
        private static int map(CyComponentRepTypeEnums e)
        {
            uint mapMe = (uint)e;
            for(int i = 0;i < NUM_ENUMS;++i)
            {
                // Example: a value of 8 equals 1<<3 and returns row 4. A combined value such as 3
                // matches no single bit and falls through to row 0, whose only extension is the
                // empty string.
                if ((1 << i) == mapMe)
                    return i + 1;
            }
            return 0;
        }
        /// <summary>
        /// Handles index to flag conversion.
        /// </summary>
        private static CyComponentRepTypeEnums reverseMap(int i)
        {
            if (i == 0)
                return CyComponentRepTypeEnums.NONE;
            // This is the inverse of map, so row 4 gives 1<<3, which is 8. The shift binds looser
            // than the subtraction, so the expression means 1<<(i-1).
            return (CyComponentRepTypeEnums)(1 << i - 1);
        }

        /// <summary>
        /// Determines if an extension is valid for a repType.
        /// Returns true if the extension is one accepted for the given type.
        /// </summary>
        /// <param name="extension">Extension to check.</param>
        /// <param name="repType">CyComponentRepType to check.</param>
        internal static bool IsValidExtensionForType(string extension, CyComponentRepTypeEnums repType)
        {
            string[] extensions = CyComponentRepTypeInfo.GetFileExtensions(repType);
            bool found = false;
            foreach (string s in extensions)
            {
                // Uses CyBasic.StringEqual here, whereas GetRepType compares with ==.
                if (!CyBasic.StringEqual(s, extension)) continue;
                found = true;
                break;
            }
            return found;
        }
    }
}
