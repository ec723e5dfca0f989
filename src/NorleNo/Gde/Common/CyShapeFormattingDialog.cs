/*
 * Builds a Format Shape dialog whose property grid edits line, fill and font settings for one or
 * more shapes, plus any extra descriptors the caller adds. Each AddFormat call turns one shape's
 * pen, brush and font into descriptors in a new CyPropBag and adds that bag to the shared meta bag
 * the grid shows. Edits fire ValueChanged, which rebuilds a CyShapeFormatInfo snapshot from the
 * meta bag by descriptor name and redraws the preview. The Show Line and Show Fill toggles also
 * switch their editors to read-only. Apply passes the snapshot and the extra descriptors to the
 * constructor's callback, and AddFormat must be called before the dialog loads.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Gde.Common
{
    public class CyShapeFormattingDialog : CyDialog
    {
        /// <summary>
        /// Holds a snapshot of the chosen formatting. Each Use flag says whether every added format
        /// shares that category, and the line and fill parts of an unused category are null.
        /// </summary>
        public class CyShapeFormatInfo
        {
            private CyPenInfo m_linePenInfo;
            public bool UseLineInfo { get { return m_useLineInfo; } }
            public bool UseFillInfo { get { return m_useFillInfo; } }
            public bool UseFontInfo { get { return m_useFontInfo; } }
            public object ShowFill { get { return m_showFill; } }
            public object ShowLine { get { return m_showLine; } }
            public CyPenInfo LinePenInfo { get { return m_linePenInfo; } }
            public Brush FillBrush { get { return m_fillBrush; } }
            public Font CurrentFont { get { return m_font; } }
            public Brush FontBrush { get { return m_fontBrush; } }

            private Brush m_fillBrush,
                          m_fontBrush;
            private Font m_font;
            private bool   m_useLineInfo,
                        m_useFillInfo,
                        m_useFontInfo;
            private object m_showFill,m_showLine;
            public CyShapeFormatInfo(bool useLineInfo, CyPenInfo linePenInfo, bool useFillInfo, Brush fillBrush, bool useFontInfo, Font font, Brush fontBrush, object showFill, object showLine)
            {
                m_useLineInfo = useLineInfo;
                m_linePenInfo = linePenInfo;
                m_useFillInfo = useFillInfo;
                m_fillBrush = fillBrush;
                m_useFontInfo = useFontInfo;
                m_font = font;
                m_fontBrush = fontBrush;
                m_showFill = showFill;
                m_showLine = showLine;
            }

        }

        /// <summary>
        /// Receives the snapshot and the read-only collection of the caller's extra meta
        /// descriptors when Apply is clicked.
        /// </summary>
        public delegate void ApplyClickedDelegate(CyShapeFormatInfo info, PropertyDescriptorCollection aditionalDescriptors);

        /// <summary>
        /// These descriptor names are used both when the descriptors are created and when they are
        /// looked up in the meta bag, so the two must match.
        /// </summary>
        const string m_fontBrushInseName = "Color";
        const string m_showLineInseName = "Show Line";
        const string m_showFillInseName = "Show Fill";
        const string m_fillBrushInseName = "Fill Brush";
        /// <summary>
        /// Shown by the property grid, and gains one CyPropBag per AddFormat call.
        /// </summary>
        CyMetaPropBag m_bag;
        ApplyClickedDelegate m_applyClickedDelegate;
        /// <summary>
        /// Names of caller-supplied descriptors, each kept once, used to read them back from m_bag.
        /// </summary>
        CyVector<string> m_aditionalDescriptorNames;
        /// <summary>
        /// These start true and are ANDed in AddFormat, so a category stays on only if every added
        /// format uses it.
        /// </summary>
        bool m_useLine = true,
            m_useFill = true,
            m_useFont = true;
        /// <summary>
        /// For example, adding one shape with useFill true and another with useFill false leaves
        /// m_useFill false. ShapeFormatInfo then reports no fill, even though the first bag still
        /// holds fill descriptors.
        /// </summary>
        public void AddFormat(bool useLine, Pen linePen, bool useFill, Brush fillBrush, bool useFont, Font font, SolidBrush fontBrush, IEnumerable<CyPropDescriptor> aditionalDescriptors)
        {
            m_useLine &= useLine;
            m_useFill &= useFill;
            m_useFont &= useFont;

            CyPropBag bag = new CyPropBag(m_propertyGrid);
            if (useLine)
                CreateLinePropDescriptor(linePen, bag);
            if (useFill)
                CreateFillPropDescriptor(fillBrush, bag);
            if (useFont)
                CreateFontPropDescriptor(font, fontBrush, bag);
            if (aditionalDescriptors != null)
                foreach (CyPropDescriptor descriptor in aditionalDescriptors)
                {
                    // A name supplied by several shapes is recorded once, so AdditionalDescriptors
                    // returns one meta descriptor per name.
                    if (!m_aditionalDescriptorNames.Contains(descriptor.Name))
                        m_aditionalDescriptorNames.Add(descriptor.Name);
                    bag.AddProp(descriptor);
                }
    
            m_bag.Add(bag);
            // The read-only state is set from this call's pen and brush, so the format added last
            // decides whether the line and fill editors start locked.
            if (m_useLine)
                CyPenPropDescriptor.SetReadOnlyOnProps(m_bag, linePen == null);
            if (m_useFill)
            {
                CyMetaPropDescriptor fillBrushMeta = m_bag.GetMetaDesciptor(m_fillBrushInseName);
                fillBrushMeta.SetReadonlyForAllPropDescriptors(fillBrush == null);
            }
        }

        public CyShapeFormatInfo ShapeFormatInfo
        {
            get
            {
                CyMetaPropDescriptor fillMeta, fontMeta, fontBrushMeta, linePenMeta;
                m_bag.TryGetMetaDesciptor(m_showLineInseName, out linePenMeta);
                CyMetaPropDescriptor fillShowMeta;
                m_bag.TryGetMetaDesciptor(m_showFillInseName,out fillShowMeta);
                m_bag.TryGetMetaDesciptor(m_fillBrushInseName, out fillMeta);
                m_bag.TryGetMetaDesciptor("Font", out fontMeta);
                m_bag.TryGetMetaDesciptor(m_fontBrushInseName, out fontBrushMeta);

                // The show values stay null for unused categories. The font parts, by contrast,
                // are null only when no font descriptors exist.
                object showLine = m_useLine ? linePenMeta.GetValue(null) : null;
                object showFill = m_useFill ? fillShowMeta.GetValue(null) : null;

                return new CyShapeFormatInfo(m_useLine, m_useLine ? CyPenPropDescriptor.GetPenInfo(m_bag) : null,
                                            m_useFill, m_useFill ? (Brush)fillMeta.GetValue(null) : null,
                                            m_useFont, fontMeta == null ? null : (Font)fontMeta.GetValue(null), fontBrushMeta == null ? null : (SolidBrush)fontBrushMeta.GetValue(null),
                                            showFill,showLine);
            }
        }

        /// <summary>
        /// Collects the meta descriptor for every recorded extra name, skipping names the meta bag
        /// cannot resolve, and returns them as a read-only collection.
        /// </summary>
        public PropertyDescriptorCollection AdditionalDescriptors
        {
            get
            {
                CyVector<CyMetaPropDescriptor> returnVal = new CyVector<CyMetaPropDescriptor>();
                CyMetaPropDescriptor desc;
                foreach (string descName in m_aditionalDescriptorNames)
                {
                    if (m_bag.TryGetMetaDesciptor(descName, out desc))
                        returnVal.Add(desc);
                }

                return new PropertyDescriptorCollection(returnVal.ToArray(), true);
            }
        }

        private void CreateFontPropDescriptor(Font font, SolidBrush brush, CyPropBag bag)
        {
            CyFontPropDesc fontDesc = new CyFontPropDesc(font, ValleRixResource.FormatText, 1, 300);
            // Named with m_fontBrushInseName so that ShapeFormatInfo can find the font colour.
            CySolidBrushPropertyDescriptor fontBrushDesc = new CySolidBrushPropertyDescriptor(brush, ValleRixResource.Color, ValleRixResource.FormatText, m_fontBrushInseName);
            fontDesc.ValueChanged += ValueChanged;
            fontBrushDesc.ValueChanged += ValueChanged;
            bag.AddProp(fontDesc);
            bag.AddProp(fontBrushDesc);
        }

        private void CreateFillPropDescriptor(Brush brush, CyPropBag bag)
        {
            CyBrushTypePropertyDescriptor fillBrushDesc = new CyBrushTypePropertyDescriptor(brush, ValleRixResource.FormatFill, ValleRixResource.FillBrush, m_fillBrushInseName);
            fillBrushDesc.ValueChanged += ValueChanged;
            bag.AddProp(fillBrushDesc);

            // Show Fill starts checked only when a brush was supplied, and its own handler also
            // locks the brush editors.
            CyPropDescriptor showFillDesc = new CyPropDescriptor(typeof(bool), ValleRixResource.ShowFill, brush != null, string.Empty,
                                           ValleRixResource.FormatFill, null, null, null, true, null, CySerializationMode.STANDARD, m_showFillInseName);
            showFillDesc.ValueChanged += showFillDesc_ValueChanged;
            bag.AddProp(showFillDesc);
        }

        void showFillDesc_ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            CyMetaPropDescriptor fillMeta = m_bag.GetMetaDesciptor(m_fillBrushInseName);
            // A null or false value makes every fill brush descriptor read-only, and the
            // RefreshGrids call afterwards makes the new state visible.
            fillMeta.SetReadonlyForAllPropDescriptors(e.NewValue == null || !((bool)e.NewValue));
            ValueChanged(sender, e);
            m_bag.RefreshGrids();
        }

        private void CreateLinePropDescriptor(Pen pen, CyPropBag bag)
        {
            foreach (CyPropDescriptor descriptor in CyPenPropDescriptor.GetPenDescriptors(pen, ValleRixResource.FormatLine))
            {
                descriptor.ValueChanged += ValueChanged;
                bag.AddProp(descriptor);
            }

            {
                // Show Line starts checked only when a pen was supplied.
                var showLine = new CyPropDescriptor(typeof(bool), ValleRixResource.ShowLine, pen != null, string.Empty,
                                                    ValleRixResource.FormatLine, null, null, null, true, null, CySerializationMode.STANDARD, m_showLineInseName);
                showLine.ValueChanged += showLineDesc_ValueChanged;
                bag.AddProp(showLine);
            }
        }

        void showLineDesc_ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            // Unchecking Show Line locks the pen descriptors, the same way
            // showFillDesc_ValueChanged locks the fill brush, before the preview and grids update.
            CyPenPropDescriptor.SetReadOnlyOnProps(m_bag, e.NewValue == null || !((bool)e.NewValue));
            ValueChanged(sender, e);
            m_bag.RefreshGrids();
        }

        /// <summary>
        /// Rebuilds the whole snapshot on each change rather than applying only the edited value.
        /// </summary>
        private void ValueChanged(object sender, CyPropChangedEventArgs e)
        {
            cyFormatPreviewPanel1.UpdatePreview(ShapeFormatInfo);
        }

        public CyShapeFormattingDialog(ApplyClickedDelegate applyClickedDelegate)
        {
            InitializeComponent();
            AddHelp("GDE/format_shape.htm");
            // The meta bag is created empty and handed to the grid before any formats exist, which
            // is why OnLoad refreshes the grid.
            m_aditionalDescriptorNames = new CyVector<string>();
            m_applyClickedDelegate = applyClickedDelegate;
            m_bag = new CyMetaPropBag();
            m_propertyGrid.SelectedObject = m_bag;
            // Apply stays disabled until the grid reports an edit.
            m_applyButton.Enabled = false;
            m_applyButton.Click += m_applyButton_Click;
            m_propertyGrid.PropertyValueChanged += m_propertyGrid_PropertyValueChanged;
        }

        void m_applyButton_Click(object sender, EventArgs e)
        {
            if (m_applyClickedDelegate != null)
                m_applyClickedDelegate(ShapeFormatInfo, AdditionalDescriptors);
            // After the callback, each current value becomes the descriptor's default, and Apply
            // is disabled until the next edit.
            m_applyButton.Enabled = false;
            foreach (CyMetaPropDescriptor desc in m_bag.GetProperties())
                desc.UseCurrentValueAsDefault();
            m_propertyGrid.Refresh();
        }

        void m_propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            m_applyButton.Enabled = true;
            m_propertyGrid.Refresh();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The preview is drawn from whatever formats were added before the dialog loaded.
            cyFormatPreviewPanel1.UpdatePreview(ShapeFormatInfo);
            // The grid took the bag when it was empty; the shapes' properties were added since.
            m_propertyGrid.Refresh();
            base.OnLoad(e);
        }

        private IContainer components;
        private PropertyGrid m_propertyGrid;
        private GroupBox groupBox1;
        private CyOkButton cyOkButton1;
        private CyCancelButton cyCancelButton1;
        private CyFormatPreviewPanel cyFormatPreviewPanel1;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private CyButton m_applyButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a two-column table with the property grid in 70% of the width and the sample
        /// preview with its label in 30%. The OK, Apply and Cancel buttons are anchored bottom
        /// right.
        /// </summary>
        private void InitializeComponent()
        {
            m_propertyGrid = new PropertyGrid();
            groupBox1 = new GroupBox();
            cyOkButton1 = new CyOkButton();
            cyCancelButton1 = new CyCancelButton();
            cyFormatPreviewPanel1 = new CyFormatPreviewPanel();
            label1 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            m_applyButton = new CyButton();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            m_propertyGrid.Dock = DockStyle.Fill;
            m_propertyGrid.Location = new Point(3, 20);
            m_propertyGrid.Name = "m_propertyGrid";
            m_propertyGrid.Size = new Size(412, 346);
            m_propertyGrid.TabIndex = 0;
            m_propertyGrid.ToolbarVisible = false;

            groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Location = new Point(12, 387);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(598, 2);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;

            cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cyOkButton1.AutoSize = true;
            cyOkButton1.DialogResult = DialogResult.OK;
            cyOkButton1.FlatStyle = FlatStyle.System;
            cyOkButton1.Location = new Point(298, 395);
            cyOkButton1.Name = "cyOkButton1";
            cyOkButton1.Size = new Size(100, 28);
            cyOkButton1.TabIndex = 2;
            cyOkButton1.Text = "OK";
            cyOkButton1.UseVisualStyleBackColor = true;

            cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cyCancelButton1.AutoSize = true;
            cyCancelButton1.CausesValidation = false;
            cyCancelButton1.DialogResult = DialogResult.Cancel;
            cyCancelButton1.FlatStyle = FlatStyle.System;
            cyCancelButton1.Location = new Point(510, 395);
            cyCancelButton1.Name = "cyCancelButton1";
            cyCancelButton1.Size = new Size(100, 28);
            cyCancelButton1.TabIndex = 3;
            cyCancelButton1.Text = "Cancel";
            cyCancelButton1.UseVisualStyleBackColor = true;

            cyFormatPreviewPanel1.BackColor = Color.White;
            cyFormatPreviewPanel1.BorderStyle = BorderStyle.Fixed3D;
            cyFormatPreviewPanel1.Dock = DockStyle.Fill;
            cyFormatPreviewPanel1.Location = new Point(421, 20);
            cyFormatPreviewPanel1.Name = "cyFormatPreviewPanel1";
            cyFormatPreviewPanel1.Size = new Size(174, 346);
            cyFormatPreviewPanel1.TabIndex = 4;

            label1.AutoSize = true;
            label1.Location = new Point(421, 0);
            label1.Name = "label1";
            label1.Size = new Size(59, 17);
            label1.TabIndex = 0;
            label1.Text = "Sample:";

            tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30F));
            tableLayoutPanel1.Controls.Add(label1, 1, 0);
            tableLayoutPanel1.Controls.Add(cyFormatPreviewPanel1, 1, 1);
            tableLayoutPanel1.Controls.Add(m_propertyGrid, 0, 1);
            tableLayoutPanel1.Location = new Point(12, 12);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new Size(598, 369);
            tableLayoutPanel1.TabIndex = 5;

            m_applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_applyButton.AutoSize = true;
            m_applyButton.FlatStyle = FlatStyle.System;
            m_applyButton.Location = new Point(404, 395);
            m_applyButton.Name = "m_applyButton";
            m_applyButton.Size = new Size(100, 28);
            m_applyButton.TabIndex = 6;
            m_applyButton.Text = "Apply";
            m_applyButton.UseVisualStyleBackColor = true;

            AcceptButton = cyOkButton1;
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cyCancelButton1;
            ClientSize = new Size(622, 435);
            Controls.Add(m_applyButton);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(cyCancelButton1);
            Controls.Add(cyOkButton1);
            Controls.Add(groupBox1);
            MinimumSize = new Size(349, 243);
            Name = "CyShapeFormattingDialog";
            Text = "Format Shape";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
