using System;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A Matrix the archiver can save (Matrix itself is not [CySerializable]). Matrix gives the
    /// live matrix: changing it changes what is saved. Its six elements are written out while the
    /// owner is saved and make the matrix again when it is read back.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("bc1a7e27-9abb-4a6e-8043-f461b58193c9")]
    public class CyMatrix : IDisposable
    {
        [CyNonSerializable] private Matrix m_matrix;
        private float[] m_elements;

        /// <summary>The identity matrix.</summary>
        public CyMatrix()
        {
            m_matrix = new Matrix();
        }

        /// <summary>A copy of matrix.</summary>
        public CyMatrix(Matrix matrix)
        {
            m_matrix = matrix.Clone();
        }

        public CyMatrix(CyMatrix src)
            : this(src.Matrix)
        {
        }

        /// <summary>Deserialization constructor; the fixup hooks make the matrix.</summary>
        protected CyMatrix(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public Matrix Matrix
        {
            get { return m_matrix ?? (m_matrix = new Matrix()); }
            set { m_matrix = value; }
        }

        public void Dispose()
        {
            if (m_matrix != null)
            {
                m_matrix.Dispose();
            }
        }

        private void Restore(float[] e)
        {
            m_matrix = e != null && e.Length == 6 ? new Matrix(e[0], e[1], e[2], e[3], e[4], e[5]) : new Matrix();
        }

        #region serialization
        [CyOnBeforeSerialization]
        private void BeforeSerialization(CyInstanceDesc id, CyClassDesc cd)
        {
            id.SetCustomField(cd, "elements", Matrix.Elements);
        }

        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            Restore((float[])id.GetCustomField(cd, "elements"));
        }

        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_elements = Matrix.Elements;
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
            m_elements = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            Restore(m_elements);
            m_elements = null;
        }
        #endregion
    }
}
