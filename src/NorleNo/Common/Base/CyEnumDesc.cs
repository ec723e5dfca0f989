/*
 * Describes an enum type within an archive, pairing the type with a numeric id, the enum version
 * and the handler the type mapper supplies for that type. SerializeV2 writes a tEnumDesc header, a
 * descriptor format version, the id, the type info and the enum version. DeSerializeV2 reads the
 * same fields back in that order, then looks the handler up again. Both time themselves with the
 * archiver's type-descriptor timer. When detailed debugging is on, both also trace their progress
 * with paired indent changes.
 */
namespace NorleNo.Common.Base
{
    using System;

    internal class CyEnumDesc
    {
        public const int VERSION = 1;
        private int m_id;
        /// <summary>
        /// Looked up from the type mapper rather than read from the stream, so deserialization
        /// fetches it afresh.
        /// </summary>
        private ICyEnumArchiver m_handler;
        private ushort m_enumVersion;
        private Type m_type;

        internal CyEnumDesc()
        {
        }

        /// <summary>
        /// When no handler exists for the type, the enum version is recorded as 0.
        /// </summary>
        internal CyEnumDesc(Type t, int id)
        {
            this.m_type = t;
            this.m_id = id;
            this.m_handler = CyTypeMapper.GetInstance().GetEnumHandler(this.m_type);
            this.m_enumVersion = (this.m_handler != null) ? this.m_handler.Version : ((ushort) 0);
        }

        /// <summary>
        /// The end trace decreases the indent that the matching start trace increased, so each
        /// start must pair with an end to keep nested output aligned.
        /// </summary>
        private void DbgDeSerV2End(CyArchiver ar)
        {
            if (ar.DetailedDebugEnabled)
            {
                System.IO.TextWriter dbgStream = ar.DbgStream;
                dbgStream.WriteLine("{0}Enum-type  = {1}", ar.m_dbgIndent, this.m_type.FullName);
                dbgStream.WriteLine("{0}Enum-id    = {1}", ar.m_dbgIndent, this.ID);
                dbgStream.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
                ar.DecreaseDbgIndent();
                dbgStream.WriteLine("{0}<<EnumDesc-End>>", ar.m_dbgIndent);
                dbgStream.Flush();
            }
        }

        private void DbgDeSerV2Start(CyArchiver ar)
        {
            if (ar.DetailedDebugEnabled)
            {
                System.IO.TextWriter dbgStream = ar.DbgStream;
                dbgStream.WriteLine("{0}<<DeSer-EnumDesc>>", ar.m_dbgIndent);
                ar.IncreaseDbgIndent();
                dbgStream.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
                dbgStream.WriteLine("{0}...", ar.m_dbgIndent);
                dbgStream.Flush();
            }
        }

        private void DbgSerV2End(CyArchiver ar)
        {
            if (ar.DetailedDebugEnabled)
            {
                System.IO.TextWriter dbgStream = ar.DbgStream;
                dbgStream.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
                ar.DecreaseDbgIndent();
                dbgStream.WriteLine("{0}<<EnumDesc-End>>", ar.m_dbgIndent);
                dbgStream.Flush();
            }
        }

        private void DbgSerV2Start(CyArchiver ar)
        {
            if (ar.DetailedDebugEnabled)
            {
                System.IO.TextWriter dbgStream = ar.DbgStream;
                dbgStream.WriteLine("{0}<<Ser-EnumDesc>>", ar.m_dbgIndent);
                ar.IncreaseDbgIndent();
                dbgStream.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
                dbgStream.WriteLine("{0}Enum-type  = {1}", ar.m_dbgIndent, this.m_type.FullName);
                dbgStream.WriteLine("{0}Enum-id    = {1}", ar.m_dbgIndent, this.ID);
                dbgStream.WriteLine("{0}...", ar.m_dbgIndent);
                dbgStream.Flush();
            }
        }

        /// <summary>
        /// Does not read the header that SerializeV2 writes; reading starts at the format version,
        /// and the fields must follow the order SerializeV2 writes them. Afterwards EnumVersion is
        /// the stored value, which can differ from the current Handler's version.
        /// </summary>
        public CyEnumDesc DeSerializeV2(CyArchiver ar)
        {
            // The timer is resumed on entry and suspended before returning, so only descriptor
            // work is counted.
            ar.m_miscStats.m_typeDescTimer.Resume();
            int num;
            this.DbgDeSerV2Start(ar);
            num = (int) ar.DeSerializeV2Object();
            this.m_id = (int) ar.DeSerializeV2Object();
            this.m_type = CyClassDesc.DeSerializeTypeInfoV2(ar);
            this.m_enumVersion = (ushort) ar.DeSerializeV2Object();
            this.m_handler = CyTypeMapper.GetInstance().GetEnumHandler(this.m_type);
            this.DbgDeSerV2End(ar);
            ar.m_miscStats.m_typeDescTimer.Suspend();
            return this;
        }

        public void SerializeV2(CyArchiver ar)
        {
            ar.m_miscStats.m_typeDescTimer.Resume();
            this.DbgSerV2Start(ar);
            ar.SerializeV2Header(CyArchiver.SerV2Type.tEnumDesc);
            // Writes the literal 1, equal to VERSION, as the descriptor format version.
            ar.SerializeV2Object(1);
            ar.SerializeV2Object(this.m_id);
            CyClassDesc.SerializeTypeInfoV2(ar, this.m_type, true);
            ar.SerializeV2Object(this.m_enumVersion);
            this.DbgSerV2End(ar);
            ar.m_miscStats.m_typeDescTimer.Suspend();
        }

        public int ID =>
            this.m_id;

        public Type EnumType =>
            this.m_type;

        public ICyEnumArchiver Handler =>
            this.m_handler;

        public ushort EnumVersion =>
            this.m_enumVersion;
    }
}
