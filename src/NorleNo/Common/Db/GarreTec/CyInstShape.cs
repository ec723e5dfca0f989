/*
 * Defines the instance shape, which shows a CyInst on a schematic through an inner composite of
 * child shapes placed by the shape's own transform matrix. m_transform is the one field here not
 * marked non-serializable, and the clone constructor carries it over, while every constructor
 * starts with an empty composite. The composite is filled with Add and then FinishedAddingShapes,
 * which applies the transform to the children and refreshes bounds. The bound CyInst is attached
 * separately through pvt_SetInstance. Dispose unregisters framework command handlers and disposes
 * the composite.
 */
#region Includes

using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;


using System.Runtime.InteropServices;

using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;

using ActiproSoftware.UIStudio.Bar;

using NorleNo.Extensions.Gde;

using NorleNo.Extensions.Common;

using ActiproSoftware.ComponentModel;

using NorleNo.Common.Db.GarreTec.Properties;

using NorleNo.Framework;
#endregion

namespace NorleNo.Common.Db.GarreTec
{
    [System.Runtime.InteropServices.Guid("BC81B4F8-E7EE-4459-8616-A6F743DFD53C")]
    [CySerializable(Version = 1)]
    [DebuggerDisplay("")]
    [CyTypeMapper]
    public partial class CyInstShape : CyShape, IValleRixShape, IDisposable, ICyPropEdit, ICyCommandTarget, ICyModelHighlightShape
    {
        #region Fields

        /// <summary>
        /// Placement of the instance. Location, IsOnGrid and ZeroBasedEditBounds read it, and
        /// moves, flips and rotations append to it.
        /// </summary>
        private CyMatrix m_transform;

        [CyNonSerializable]
        private CyCompositeShape m_composite;

        [CyNonSerializable]
        private CyInst m_inst;

        [CyNonSerializable]
        private bool m_hasHighlight;

        [CyNonSerializable]
        private string m_stateText;

        [CyNonSerializable]
        private WellaTo m_framework;

        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #endregion

        #region Public



        private GarreTecSettings S3DbSettings
        {
            get
            {
                // Looked up on every access, so the state overlay always uses the current
                // settings.
                return CyApp.AquireSettings<GarreTecSettings>();
            }
        }





        public CyInst Instance
        {
            get
            {
                return m_inst;
            }
        }




        public void pvt_SetInstance(CyInst inst)
        {
            m_inst = inst;
            // Greyed, muted rendering is on only when both CyInst checks pass for the new
            // instance; otherwise it is switched off.
            RenderInGreyscaleAndMuted =
                CyInst.ToggleRemoveParamValid(m_inst)
                && CyInst.ShouldRenderDisabled(m_inst);
        }

        #endregion

        #region Serializable

        [CyNonSerializable]
        private bool m_useDefaultToolTip = true;

        public CyInstShape()
        {
            m_transform = new CyMatrix();
            m_composite = new CyCompositeShape();
            // The composite is parented to this shape here, in InitNonSerializable and in
            // ClearShapes.
            m_composite.pvt_SetParent(this);
        }

        protected CyInstShape(CyArchiver ar)
            : base(ar)
        {

            // The base reads the archived state, then the non-serialized composite is recreated
            // empty.
            InitNonSerializable();
        }


        private void InitNonSerializable()
        {
            m_composite = new CyCompositeShape();
            m_composite.pvt_SetParent(this);
        }

        protected CyInstShape(CyInstShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
            InitNonSerializable();

            // The clone's matrix is built from the source's through CyMatrix's constructor, while
            // its composite starts empty.
            this.m_transform = new CyMatrix(src.m_transform);
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyInstShape Cloner(ICyCloneHelper helper)
        {
            CyInstShape result = new CyInstShape(this, helper);

            return result;
        }

        protected System.Drawing.Drawing2D.Matrix MyTransform
        {
            get
            {
                return m_transform.Matrix;
            }
        }





        public void TransformMultiply(Matrix m, MatrixOrder o)
        {
            MyTransform.Multiply(m, o);
        }





        public Matrix GetTransformCopy()
        {
            // Returned via Matrix.Clone, so callers can change the result without affecting the
            // instance.
            return MyTransform.Clone();
        }

        #endregion


        #region ApplyTransformFixup

        private void ApplyTransformFixup()
        {
            // Pushes the whole instance transform into the composite's children. Later edits move
            // the composite along with the transform instead of calling this again.
            CyShape.ApplyTransform(m_composite, MyTransform);
        }

        #endregion

        #region Snap to Grid





        public bool IsOnGrid
        {
            get
            {
                // True when the translation lies on the same 6-unit grid that move snapping uses.
                return CyGfxMethods.IsOnGrid(MyTransform.OffsetX, MyTransform.OffsetY, 6f);
            }
        }

        #endregion



        #region Composite methods





        public void Add(params CyShape[] shapes)
        {
            foreach (CyShape s in shapes)
            {
                // Let any subshapes know who their tag value is. This is important
                // at serialize time since the copying step does not include
                // the Tag value.
                s.Tag = Tag;
            }

            m_composite.Add(shapes);
        }





        public void Remove(params CyShape[] shapes)
        {
            // Clears the Tag link that Add set before the shapes leave the composite.
            foreach (CyShape s in shapes)
            {
                // Remove our instance reference
                s.Tag = null;
            }

            m_composite.Remove(shapes);
        }





        public void FinishedAddingShapes()
        {
            // Editing is turned on, the transform is applied to the added children, then bounds
            // are refreshed and listeners notified.
            Editable = true;

            ApplyTransformFixup();

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }





        public void ClearShapes()
        {
            // A new composite is parented to this shape and takes the current Editable flag.
            m_composite = new CyCompositeShape();
            m_composite.pvt_SetParent(this);
            m_composite.Editable = Editable;
        }





        public int ShapeCount
        {
            get
            {
                if (m_composite == null) return 0;

                return m_composite.ShapeCount;
            }
        }





        public int VisibleShapeCount
        {
            get
            {
                if (m_composite == null) return 0;

                return m_composite.VisibleShapeCount;
            }
        }





        public IEnumerable<CyShape> Shapes
        {
            get
            {
                if (m_composite == null) return null;

                return m_composite.Shapes;
            }
        }

        #endregion

        #region Instance Shape Methods





        protected CyCarton Carton
        {
            get
            {
                return Tag as CyCarton;
            }
        }




        public override string UserFriendlyIdentification
        {
            get
            {
                return String.Format("Instance [{0}]", Instance.GetUserGivenName());
            }
        }




        public RectangleF ZeroBasedEditBounds
        {
            get
            {
                RectangleF r = EditBounds;
                // EditBounds mapped back through the instance transform's inverse, giving the
                // bounds in the instance's unmoved coordinates.
                RectangleF result = CyGfxMethods.UndoTransform(MyTransform, r);

                return result;
            }
        }




        public override PointF Center
        {
            get
            {
                RectangleF r = EditBounds;

                // Midpoint of EditBounds: bounds (10, 20, 40, 30) give (30, 35).
                return new PointF(r.X + EditBounds.Width / 2.0F, EditBounds.Y + EditBounds.Height / 2.0F);
            }
        }

        #endregion

        #region Assertions




        public override void AssertValid()
        {
            m_composite.AssertValid();
        }




        public override float HitTestError
        {
            get
            {
                return m_composite.HitTestError;
            }
        }




        protected override void Dispose(bool wasUser)
        {
            // Only on explicit disposal are the handlers unregistered, so the framework holds no
            // callbacks into this shape, and the composite disposed; base cleanup always runs
            // afterwards.
            if (wasUser)
            {
                if (m_framework != null)
                {
                    m_framework.UnregisterAllCommandHandlers(this);
                }

                m_composite.Dispose();
            }

            base.Dispose(wasUser);
        }

        #endregion
    }
}
