/*
 * Provides the editing, geometry, selection and drawing behavior of an instance shape, and hands
 * most of it to the inner composite that holds the child shapes. Moves, flips and rotations follow
 * a fixed order: snap the input to the 6-unit grid, append the matching matrix to the instance
 * transform, apply the same operation to the composite, then recompute bounds and raise the
 * shape-changed notification. Scaling does nothing, and both global and local editing are refused.
 * Selecting the shape registers its Configure and custom-command handlers with the framework, and
 * deselecting it unregisters them all. A non-empty state text or an active highlight adds overlays
 * that are drawn over the base overlay.
 */
#region Includes

using System;
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;



using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;

using ActiproSoftware.UIStudio.Bar;

using NorleNo.Extensions.Gde;

using NorleNo.Extensions.Common;

using NorleNo.Common.Db.GarreTec.Properties;

using NorleNo.Framework;
#endregion

namespace NorleNo.Common.Db.GarreTec
{
    public partial class CyInstShape
    {


        #region Edit support

        #region CanEditGlobally

        /// <summary>
        /// Fixed false. Together with CanEditLocally this turns off both editing modes the base
        /// class offers, while CanShowSelectedGlobally still lets the selection be shown.
        /// </summary>
        public override bool CanEditGlobally
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region CanEditLocally

        public override bool CanEditLocally
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region CanShowSelectedGlobally

        public override bool CanShowSelectedGlobally
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region EditCancel



        /// <summary>
        /// Only defers to the base class, as the other Edit* overrides in this region do. The
        /// instance's own geometry changes happen in the pvt_Single* overrides further down.
        /// </summary>
        public override void EditCancel()
        {
            base.EditCancel();
        }

        #endregion

        #region EditCommit




        public override void EditCommit()
        {
            base.EditCommit();
        }

        #endregion

        #region EditDraw




        public override void EditDraw(PaintEventArgs e)
        {
            base.EditDraw(e);
        }

        #endregion

        #region EditMoveBy




        public override void EditMoveBy(float deltaX, float deltaY)
        {
            base.EditMoveBy(deltaX, deltaY);
        }

        #endregion

        #region EditMoveTo




        public override void EditMoveTo(float deltaX, float deltaY)
        {
            base.EditMoveTo(deltaX, deltaY);
        }

        #endregion

        #region EditRotateAt




        public override void EditRotateAt(float degrees, PointF fixedPt)
        {
            base.EditRotateAt(degrees, fixedPt);
        }

        #endregion

        #region EditScaleAt




        public override void EditScaleAt(float deltaX, float deltaY, PointF fixedPt)
        {
            base.EditScaleAt(deltaX, deltaY, fixedPt);
        }

        #endregion

        #region EditScaleTo




        public override void EditScaleTo(float deltaX, float deltaY, PointF fixedPt)
        {
            base.EditScaleTo(deltaX, deltaY, fixedPt);
        }

        #endregion

        #region EditStart




        public override void EditStart(bool drawOriginalAndEdited)
        {
            base.EditStart(drawOriginalAndEdited);
        }

        #endregion

        #region IsDeleteTreatedAsModify




        /// <summary>
        /// False, so deleting the instance is not handled as a modification of it.
        /// </summary>
        public override bool IsDeleteTreatedAsModify
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region pvt_InformTag







        /// <summary>
        /// Copies the instance's current Tag onto the composite and onto each of its direct child
        /// shapes. Sub-shapes therefore keep the same owner value that Add assigns.
        /// </summary>
        protected override void pvt_InformTag(object newTag)
        {
            m_composite.Tag = Tag;

            foreach (CyShape s in m_composite.Shapes)
            {
                s.Tag = Tag;
            }
        }

        #endregion

        #region Location



        public override PointF Location
        {
            get
            {
                // Location is the translation part of the instance transform, not the corner of
                // the bounds. An instance translated to (30, 12) reports (30, 12) whatever its
                // children's extent is.
                return new PointF(MyTransform.OffsetX, MyTransform.OffsetY);
            }
        }




        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            PointF pt = new PointF(deltaX, deltaY);
            // The delta is snapped before use, so the instance transform and the composite both
            // move by the same snapped amount rather than the raw one.
            pt = CyGfxMethods.SnapToGrid(pt, 6f, CySnapMode.e_ORIGIN);

            Matrix m = GetMatrixMoveBy(pt);
            // Append puts the move after the existing transform, so it acts on top of any rotation
            // or flip already stored.
            TransformMultiply(m, MatrixOrder.Append);

            // The composite's children are kept apart from m_transform and must be moved too.
            // Without this call Location would change while the drawn shapes stayed put.
            m_composite.pvt_SingleMoveBy(pt.X, pt.Y);

            // Bounds are recomputed before the change notification, so listeners see the new
            // bounds.
            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }



        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            // Flip points snap in center mode. The same snapped point goes to both the instance
            // matrix and the composite so the two stay aligned.
            pt = CyGfxMethods.SnapToGrid(pt, 6f, CySnapMode.e_CENTER);

            Matrix m = GetMatrixFlipHorizontalAt(pt);
            TransformMultiply(m, MatrixOrder.Append);

            m_composite.pvt_SingleFlipHorizontalAt(pt);

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }



        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            pt = CyGfxMethods.SnapToGrid(pt, 6f, CySnapMode.e_CENTER);

            Matrix m = GetMatrixFlipVerticalAt(pt);
            TransformMultiply(m, MatrixOrder.Append);

            m_composite.pvt_SingleFlipVerticalAt(pt);

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }



        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            // Only the pivot is snapped, in rotate mode. The angle is used as given.
            fixedPt = CyGfxMethods.SnapToGrid(fixedPt, 6f, CySnapMode.e_ROTATE);

            Matrix m = GetMatrixRotateAt(degrees, fixedPt);
            TransformMultiply(m, MatrixOrder.Append);

            m_composite.pvt_SingleRotateAt(degrees, fixedPt);

            pvt_SetBoundsAndRefresh();
            pvt_OnShapeChanged();
        }



        /// <summary>
        /// Unlike the other pvt_Single* methods, this raises no bounds refresh and no change
        /// notification.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
            //
            // This method intentionally left empty. The Instance is non-scalable.
            //
        }

        #endregion

        #region pvt_OnStatusChanged



        public override void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
        {
            // Only Selected and Active are mirrored onto the composite. Any other status goes
            // straight to the base call at the end.
            switch (e.ChangedStatus)
            {
                case CyShape.CyStatus.Selected:
                    m_composite.pvt_Selected = Selected;

                    if (m_framework != null) // If its null then Framework is not available so configure is disabled.
                    {
                        if (Selected)
                        {
                            // We could do this lazily at a later point in time. I defer handling this
                            // until I'm bored with the subject - it's not like the number of actual
                            // schematic instances will ever be more than 1000 - heck no one would
                            // ever use over 50 in their schematic. The original code didn't handle this
                            // either so I'm not going to get into the issue at this point (you know if
                            // one of our users actually had more than a 1000 instances in their schematic
                            // my code would've slowed down even more!).

                            // Configure: ScarabCommandRouter is installed in an idle handler after we have been
                            // finished loaded via jiggery-pokery in the designer. Therefore, we delay registration
                            // until our shapes become selected.
                            m_framework.RegisterCommandHandler(ConfigureId, this, ConfigureClicked);
                            // Both command IDs are registered with this shape as the owner. That
                            // is what lets UnregisterAllCommandHandlers(this) drop them together
                            // on deselection, in the Framework setter and in Dispose.
                            m_framework.RegisterCommandHandler(CustomInstCmdId, this, CustomInstCmdClicked);

                            // *Any* new commands registered here must be unregistered after the shape is
                            // unselected or you will experience a crash. See the call to UnregisterAllCommandHandlers
                            // below.
                        }
                        else
                        {
                            m_framework.UnregisterAllCommandHandlers(this);
                        }
                    }
                    break;
                case CyShape.CyStatus.Active:
                    m_composite.pvt_Active = Active;
                    break;
            }

            // Base handling runs last, after the composite's flags and the command handlers have
            // been updated.
            base.pvt_OnStatusChanged(e);
        }

        #endregion

        #region ToolTipText







        public override string ToolTipText
        {
            get
            {
                // With the default tooltip on (the initial value), the text comes from the bound
                // CyInst, or is empty while none is set. With it off, the base shape's tooltip is
                // used.
                if (m_useDefaultToolTip)
                {
                    if (Instance == null)
                    {
                        return String.Empty;
                    }
                    else
                    {
                        return Instance.ToolTipText;
                    }
                }
                else
                {
                    return base.ToolTipText;
                }
            }
        }

        #endregion

        #region UseDefaultToolTip



        public bool UseDefaultToolTip
        {
            get
            {
                return m_useDefaultToolTip;
            }
            set
            {
                m_useDefaultToolTip = value;
            }
        }

        #endregion

        #region pvt_CalcEditBounds









        /// <summary>
        /// When every child is hidden, the bounds collapse to a zero-size rectangle at the
        /// transform origin: an instance at (30, 12) reports (30, 12, 0, 0). Otherwise the
        /// composite's edit bounds are returned.
        /// </summary>
        public override RectangleF pvt_CalcEditBounds()
        {
            if (m_composite.IsAllShapeInvisible())
            {
                PointF pt = Location;

                RectangleF result = new RectangleF(pt.X, Location.Y, 0.0f, 0.0f);

                return result;
            }
            else
            {
                //IDL: Clients must not modify
                RectangleF result = m_composite.EditBounds;

                return result;
            }
        }

        #endregion

        #region pvt_CalcMaxDisplayBounds









        /// <summary>
        /// Same collapse rule as pvt_CalcEditBounds, applied to the display bounds that the
        /// state-text overlay fills and centers on.
        /// </summary>
        public override RectangleF pvt_CalcMaxDisplayBounds()
        {
            if (m_composite.IsAllShapeInvisible())
            {
                PointF pt = Location;

                RectangleF result = new RectangleF(pt.X, Location.Y, 0.0f, 0.0f);

                return result;
            }
            else
            {
                //IDL: Clients must not modify
                RectangleF result = m_composite.MaxDisplayBounds;

                return result;
            }
        }

        #endregion

        #region pvt_InformSubShapesStyleSet







        /// <summary>
        /// Style changes are passed on to the composite's child shapes, both for one style type
        /// here and for the whole style array below.
        /// </summary>
        protected override void pvt_InformSubShapesStyleSet(CyStyleType type, CyStyle style)
        {
            m_composite.SetSubShapesStyle(type, style);
        }

        #endregion

        #region pvt_InformSubShapesAllStylesSet







        protected override void pvt_InformSubShapesAllStylesSet(CyStyle[] styles)
        {
            m_composite.SetSubShapesAllStyles(styles);
        }

        #endregion

        #region ContainedIn



        /// <summary>
        /// Containment, hit testing, edit handles, intersection and drawing are all answered by the
        /// composite. The transform reaches them only through what has already been applied to the
        /// children.
        /// </summary>
        public override bool ContainedIn(RectangleF rect)
        {
            return m_composite.ContainedIn(rect);
        }

        #endregion

        #region IsHitting



        public override bool IsHitting(PointF pt_world)
        {
            return m_composite.IsHitting(pt_world);
        }

        #endregion

        #region GetEditHandles



        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            return m_composite.GetEditHandles();
        }

        #endregion

        #region IntersectsWith



        public override bool IntersectsWith(RectangleF rect)
        {
            return m_composite.IntersectsWith(rect);
        }

        #endregion

        #region pvt_Draw



        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            m_composite.pvt_Draw(e, style);
        }

        #endregion

        #region StateText



        public string StateText
        {
            get
            {
                return m_stateText;
            }
            set
            {
                // Compared before assigning so that bounds refresh only on a real change. Null and
                // empty both mean no overlay, yet switching between them still refreshes.
                bool shouldRefresh = m_stateText != value;

                m_stateText = value;

                if (shouldRefresh)
                {
                    pvt_SetBoundsAndRefresh();
                }
            }
        }

        #endregion

        #region pvt_DrawOverlayNeeded






        public override bool pvt_DrawOverlayNeeded
        {
            get
            {
                // An overlay pass is needed when any one source asks for it: the highlight, the
                // composite, the base class, or a non-empty state text.
                return
                    m_hasHighlight ||
                    m_composite.pvt_DrawOverlayNeeded ||
                    base.pvt_DrawOverlayNeeded ||
                    !String.IsNullOrEmpty(StateText);
            }
        }

        #endregion

        #region pvt_DrawOverlay



        public override void pvt_DrawOverlay(bool showShadowSelection, PaintEventArgs e)
        {
            // Layers are drawn in this order: base overlay, state fill and text, red highlight,
            // composite overlay. Later layers paint over earlier ones.
            base.pvt_DrawOverlay(showShadowSelection, e);

            if (!string.IsNullOrEmpty(StateText))
            {
                // The state fill covers all of MaxDisplayBounds before the text is placed along
                // the diagonal.
                using (CyBrush brush = new CySolidBrush(S3DbSettings.StateFillColor))
                {
                    e.Graphics.FillRectangle(brush.Brush, this.MaxDisplayBounds);
                }

                using (var stringFormat = new StringFormat())
                {
                    stringFormat.LineAlignment = StringAlignment.Center;
                    stringFormat.Alignment = StringAlignment.Center;

                    PointF boundsCenter = CyGfxMethods.Center(this.MaxDisplayBounds);

                    using (var font = new Font(
                                 S3DbSettings.StateTextFont, S3DbSettings.StateTextFontSize,
                                 S3DbSettings.StateTextFontStyle))
                    {
                        // The text is measured with the same font and centered format used to draw
                        // it, so the width test below matches what DrawString renders.
                        SizeF textSize = e.Graphics.MeasureString(
                            StateText, font, boundsCenter, stringFormat);

                        double instBoundsDiagonal = Math.Sqrt(MaxDisplayBounds.Width * MaxDisplayBounds.Width +
                                                              MaxDisplayBounds.Height * MaxDisplayBounds.Height);

                        double skewAngle = Math.Atan2(MaxDisplayBounds.Height, MaxDisplayBounds.Width);

                        double yOffset = textSize.Height * Math.Sin(skewAngle) * Math.Cos(skewAngle);

                        // Worked example: for 40×30 bounds the diagonal is 50, and the skew angle
                        // has sin·cos = 0.6·0.8 = 0.48. With a text height of 10, yOffset is 4.8
                        // and the allowed length is 50 − 9.6 = 40.4.
                        double maxTextLength = instBoundsDiagonal - 2.0*yOffset;

                        // Text that is too long is not drawn at all, though the state fill is
                        // still shown.
                        if (textSize.Width < maxTextLength)
                        {
                            // Saving the graphics state confines the rotation to this DrawString;
                            // Restore below undoes it.
                            GraphicsState gs = e.Graphics.Save();
                            // Rotation is in the opposite direction as we want it
                            using (Matrix mtx = e.Graphics.Transform)
                            using (Matrix rotation = CyShape.GetMatrixRotateAt(
                                       -(float) (CyMath.RadiansToDegrees(skewAngle)), boundsCenter))
                            {
                                // Prepend applies the pivot rotation in shape coordinates, ahead
                                // of the existing view transform. Graphics.Transform returns a
                                // copy, so the result has to be assigned back.
                                mtx.Multiply(rotation, MatrixOrder.Prepend);

                                e.Graphics.Transform = mtx;
                            }

                            using (Brush brush = new SolidBrush(S3DbSettings.StateTextColor))
                            {
                                e.Graphics.DrawString(StateText, font, brush, boundsCenter, stringFormat);
                            }
                            e.Graphics.Restore(gs);
                        }
                    }
                }
            }



            if (m_hasHighlight)
            {
                // 512 / 4 gives alpha 128, a half-transparent red. It fills EditBounds, not the
                // display bounds used for the state fill.
                using (CyBrush brush = new CySolidBrush(Color.FromArgb(512 / 4, Color.Red)))
                {
                    e.Graphics.FillRectangle(brush.Brush, EditBounds);
                }
            }

            if (m_composite.pvt_DrawOverlayNeeded)
            {
                m_composite.pvt_DrawOverlay(showShadowSelection, e);
            }
        }

        #endregion

        #region pvt_DrawWithEditingStyle



        public override void pvt_DrawWithEditingStyle(PaintEventArgs e)
        {
            m_composite.pvt_DrawWithEditingStyle(e);
        }

        #endregion

        #region pvt_PrepareStretchPreview



        /// <summary>
        /// All stretch preview, transform, commit and refresh steps go to the composite unchanged;
        /// none of them touches the instance transform.
        /// </summary>
        public override void pvt_PrepareStretchPreview(CyDirection direction, RectangleF rect)
        {
            m_composite.pvt_PrepareStretchPreview(direction, rect);
        }

        #endregion

        #region pvt_PrepareStretchTransform



        public override void pvt_PrepareStretchTransform(float deltaWidth, float deltaHeight)
        {
            m_composite.pvt_PrepareStretchTransform(deltaWidth, deltaHeight);
        }

        #endregion

        #region pvt_InformEditable






        /// <summary>
        /// The Editable and Selectable flags are mirrored onto the composite. ClearShapes copies
        /// Editable onto a fresh composite for the same reason.
        /// </summary>
        protected override void pvt_InformEditable(bool value)
        {
            m_composite.Editable = value;
        }

        #endregion

        #region pvt_InformSelectable







        protected override void pvt_InformSelectable(bool value)
        {
            m_composite.Selectable = value;
        }

        #endregion

        #region pvt_StretchCommit



        public override void pvt_StretchCommit()
        {
            m_composite.pvt_StretchCommit();
        }

        #endregion

        #region pvt_StretchPreviewRefresh



        public override void pvt_StretchPreviewRefresh(float deltaWidth, float deltaHeight)
        {
            m_composite.pvt_StretchPreviewRefresh(deltaWidth, deltaHeight);
        }

        #endregion

        #region pvt_StretchPreviewRender



        public override void pvt_StretchPreviewRender(float deltaWidth, float deltaHeight, Graphics g)
        {
            m_composite.pvt_StretchPreviewRender(deltaWidth, deltaHeight, g);
        }

        #endregion

        #region pvt_StretchRefresh



        public override void pvt_StretchRefresh(Matrix transform)
        {
            m_composite.pvt_StretchRefresh(transform);
        }

        #endregion

        #region Ungroup



        /// <summary>
        /// Returns whatever the composite's ungroup produces; nothing on the instance itself
        /// changes here.
        /// </summary>
        public override CyShape[] Ungroup()
        {
            return m_composite.Ungroup();
        }

        #endregion

        #region DeserializeFixup






        [CyOnDeserializationFixup]
        public void DeserializeFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            // Both descriptors are ignored. The only work after deserialization is recomputing
            // bounds and refreshing.
            ZalroVio.SuppressUnused(id);
            ZalroVio.SuppressUnused(cd);

            pvt_SetBoundsAndRefresh();
        }

        #endregion

        #region SetupStyles



        public static void SetupStyles(CyInstShape shape)
        {
            // Only children that are CySymbolTermShape get their styles set up; every other child
            // is skipped.
            foreach (CyShape s in shape.Shapes)
            {
                if (s is CySymbolTermShape)
                {
                    CySymbolTermShape sts = s as CySymbolTermShape;
                    sts.SetupStyles();
                }
            }
        }

        #endregion

        #region UpdateFromPreferences



        public override void UpdateFromPreferences()
        {
            // Children refresh from preferences before the instance's own base update runs.
            foreach (CyShape s in Shapes)
            {
                s.UpdateFromPreferences();
            }

            base.UpdateFromPreferences();
        }

        #endregion

        #endregion
}
}
