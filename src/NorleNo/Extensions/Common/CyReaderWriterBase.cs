using System;

namespace NorleNo.Extensions.Common
{
    /// <summary>This provides a common base class for implementing reader and writers.</summary>
    public class CyReaderWriterBase
    {
        /// <summary>This is the version of the reader writer.  This is meant to be used in derived classes.</summary>
        protected const int m_version = 1;

        /// <summary>This is an invalid version for this implementation.  Can be used by derived
        /// classes</summary>
        protected const int INVALID_VERSION = -1;

        /// <summary>Provides the current version of the reader writer.</summary>
        public int CurrentVersion { get { return m_version; } }

        ///<summary>This contains common types of properties stored in the reader writer.<br/> 
        ///Note that this class is likely not useful to derived classes as the static GUID names
        ///are fixed.</summary>
        protected static class CyGUID
        {
            /// <summary>A GUID global used for handling booleans.</summary>
            public static readonly Guid m_bool = new Guid("{E5B921A4-78EB-4cab-9928-FFCD68DE4698}");
            /// <summary>A GUID global used for handling chars.</summary>
            public static readonly Guid m_char = new Guid("{4ACD7572-815C-41f4-8FC3-88B4203ABAB6}");
            /// <summary>A GUID global used for handling strings.</summary>
            public static readonly Guid m_string = new Guid("{9BBF30FF-7152-48b9-9C21-A1D0E5C3CE0D}");
            /// <summary>A GUID global used for handling bytes.</summary>
            public static readonly Guid m_byte = new Guid("{A0D02268-A685-41c4-B0C5-6E58D24DBCB0}");
            /// <summary>A GUID global used for handling 16-bit signed integers.</summary>
            public static readonly Guid m_short = new Guid("{8D7E3E07-E1BE-45ff-88DE-89089D0A69D0}");
            /// <summary>A GUID global used for handling 32-bit signed integers.</summary>
            public static readonly Guid m_int = new Guid("{B628BDD3-A0A9-4fb3-B8BA-5C817ACF1743}");
            /// <summary>A GUID global used for handling 64-bit signed integers.</summary>
            public static readonly Guid m_long = new Guid("{AD017636-0450-4bbf-9E71-542C66C2937A}");
            /// <summary>A GUID global used for signed bytes.</summary>
            public static readonly Guid m_sbyte = new Guid("{0D11C1BB-A0B8-488b-BCC1-ACDB97E3463F}");
            /// <summary>A GUID global used for handling 16-bit unsigned integers.</summary>
            public static readonly Guid m_ushort = new Guid("{343E1827-144B-4b9a-BD7F-38737B02F615}");
            /// <summary>A GUID global used for handling 32-bit unsigned integers.</summary>
            public static readonly Guid m_uint = new Guid("{37BD2362-A21E-410a-91CA-6F41DC52BD2D}");
            /// <summary>A GUID global used for handling 64-bit unsigned integers.</summary>
            public static readonly Guid m_ulong = new Guid("{E215FD9F-C101-4f62-80F3-BF381C459B3F}");
            /// <summary>A GUID global used for handling floats.</summary>
            public static readonly Guid m_float = new Guid("{577496CE-6156-41de-B6B2-97234E6E1F0E}");
            /// <summary>A GUID global used for handling doubles.</summary>
            public static readonly Guid m_double = new Guid("{6DAB6316-C529-4e1a-9F51-233F7B6BBCBF}");
            /// <summary>A GUID global used for handling decimals.</summary>
            public static readonly Guid m_decimal = new Guid("{E29E9A95-E65B-4ff3-9051-10AA929B5823}");
            /// <summary>A GUID global used for handling header types.</summary>
            public static readonly Guid m_readerWriterHeader = new Guid("{A7FB2F5D-A195-4229-8692-BC822880C9B4}");
        }
    }
}
