/*
 * Holds named define values, each either a string or a 32-bit unsigned number. Generate writes
 * them through a CyIncludeFileGenerator, with one GenerateDefine call for each entry, in the order
 * the list enumerates them.
 */
using System;

namespace NorleNo.Common.Base {
    public class CyHeaderDefine {
        public string Name { private set; get; }
        public string StringValue { private set; get; }
        public UInt32 Uint32Value { private set; get; }

        public CyHeaderDefine(string name, string value) {
            this.Name = name;
            this.StringValue = value;
        }
        public CyHeaderDefine(string name, UInt32 value) {
            this.Name = name;
            this.Uint32Value = value;
        }

        /// <summary>
        /// The string form is chosen whenever StringValue is non-null. An entry built with a null
        /// string therefore falls through to the number form and writes Uint32Value, which is 0.
        /// </summary>
        public void Generate(CyIncludeFileGenerator generator) {
            if (this.StringValue != null) {
                generator.GenerateDefine(this.Name, this.StringValue);
            }
            else {
                generator.GenerateDefine(this.Name, this.Uint32Value);
            }
        }
    }

    public class CyHeaderDefineList {
        public void Add(string name, string value) {
            m_defines.Add(new CyHeaderDefine(name, value));
        }
        public void Add(string name, UInt32 value) {
            m_defines.Add(new CyHeaderDefine(name, value));
        }
        public void Generate(CyIncludeFileGenerator generator) {
            foreach (CyHeaderDefine def in m_defines) {
                def.Generate(generator);
            }
        }

        private CyVector<CyHeaderDefine> m_defines = new CyVector<CyHeaderDefine>();
    }
}
