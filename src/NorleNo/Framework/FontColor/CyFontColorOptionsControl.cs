/*
 * Options page for editing the fonts and colors of display elements, grouped into setting groups.
 * Each added group is copied into m_map as editable working copies, keyed by group key and setting
 * key. The combos and the list change only these copies; OnApplyOk writes them back to the groups
 * and saves them, and each time the page becomes visible they are reloaded from the groups.
 * Selecting a group fills the element list, and selecting an element loads its values into the
 * editors through UpdateControlsDisplayed inside m_suspend scopes, so the edit handlers, which
 * return early while suspended, do not write back. Every edit ends in OnDirty, which redraws the
 * editors from the working copy and then raises Dirty.
 */
#region [using]

using System.Text;
using NorleNo.Common.Base;
using System;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace NorleNo.Framework.FontColor
{
    public partial class CyFontColorOptionsControl : UserControl, ICyOptionsControl
    {
        #region [Data Members]
        /// <summary>
        /// Palette shown in both color combos after the default slot, so palette entry i sits at
        /// combo index i + 1 (Black at 1, Cyan at 16).
        /// </summary>
        private static readonly Color[] COLORS = new Color[] {
			Color.Black,
			Color.White,
			Color.Maroon,
			Color.Green,
			Color.Olive,
			Color.Navy,
			Color.Purple,
			Color.Teal,
			Color.Silver,
			Color.Gray,
			Color.Red,
			Color.Lime,
			Color.Yellow,
			Color.Blue,
			Color.Magenta,
			Color.Cyan
		};

        /// <summary>
        /// Index of the optional custom-color slot: the default slot at 0 plus 16 palette colors
        /// make 17 items, so the custom slot, once appended, is index 17.
        /// </summary>
        private static readonly int CUSTOM_INDEX = COLORS.Length + 1;
        /// <summary>
        /// Index of the "Default" slot in the color combos, and also the "first entry" used when
        /// auto-selecting in the settings, display, font and size lists.
        /// </summary>
        private const int DEFAULT_INDEX = 0;
        /// <summary>
        /// Working copies edited by the page, keyed by GetMapKey; each holds a cloned font, so
        /// edits leave the group's own settings untouched until OnApplyOk.
        /// </summary>
        private CyDictionary<string, CyFontColorGroup> m_map;
        /// <summary>
        /// Registered groups keyed by their ToString text; OnApplyOk, ResetToDefaults and
        /// OnVisibleChanged walk its values.
        /// </summary>
        private CyDictionary<string, ICyFontColorSettings> m_groups;
        /// <summary>
        /// Scope guard around programmatic control updates; each edit handler returns at once while
        /// IsSuspended is true, so refreshing the display neither writes back nor raises Dirty.
        /// </summary>
        private CySuspendDisableMethod m_suspend;
        /// <summary>
        /// Raised from OnDirty after every edit, once the editors have been redrawn from the
        /// working copies.
        /// </summary>
        public event EventHandler Dirty;
        #endregion

        #region [Constructors]

        public CyFontColorOptionsControl()
        {
            InitializeComponent();

            // Sizes 6 through 24 are stored as strings; SelectedFontSize parses them back, and its
            // setter matches by text, so 10f selects the item "10".
            for (int i = 6; i <= 24; ++i)
            {
                m_cboSize.Items.Add("" + i);
            }

            m_cboSize.SelectedIndex = DEFAULT_INDEX;

            //
            // Add "Default" option to Foreground and Background
            //
            m_cboBackground.Items.Add("");
            // Placeholder for the default slot in each color combo; UpdateControlsDisplayed
            // replaces it with the selected element's default color.
            m_cboForeground.Items.Add("");
            //
            // Add Colors
            //
            foreach (var c in COLORS)
            {
                m_cboBackground.Items.Add(c);
                m_cboForeground.Items.Add(c);
            }

            m_cboForeground.SelectedIndex = DEFAULT_INDEX;
            m_cboBackground.SelectedIndex = DEFAULT_INDEX;
            
            // The style combo works as a set of toggles rather than a single choice, so the
            // current style flags live in Tag, read by SelectedFontStyle and by the draw handler;
            // Regular is the empty set.
            m_cboStyle.Tag = FontStyle.Regular;

            m_map = new CyDictionary<string, CyFontColorGroup>();
            m_groups = new CyDictionary<string, ICyFontColorSettings>();

            // Binding each Custom button's Enabled to its combo's Enabled means that turning off a
            // color combo through Enablement also turns off its button.
            m_btnForeground.DataBindings.Add("Enabled", m_cboForeground, "Enabled");
            m_btnBackground.DataBindings.Add("Enabled", m_cboBackground, "Enabled");

            m_suspend = new CySuspendDisableMethod();

            // Handlers are attached only after the items and initial selections are in place, so
            // the constructor's own selections don't reach them.
            m_cboBackground.DrawItem += ColorDrawItemEvent;
            m_cboForeground.DrawItem += ColorDrawItemEvent;
            m_cboFont.DrawItem += m_cboFont_DrawItem;
            m_cboStyle.DrawItem += m_cboStyle_DrawItem;

            m_btnBackground.Click += m_btnBackground_Click;
            m_btnDefault.Click += m_btnDefault_Click;
            m_btnForeground.Click += m_btnForeground_Click;

            m_cboBackground.SelectedIndexChanged += m_cboBackground_SelectedIndexChanged;
            m_cboFont.SelectedIndexChanged += m_cboFont_SelectedIndexChanged;
            m_cboForeground.SelectedIndexChanged += m_cboForeground_SelectedIndexChanged;
            m_cboSettings.SelectedIndexChanged += m_cboSettings_SelectedIndexChanged;
            m_cboSize.SelectedIndexChanged += m_cboSize_SelectedIndexChanged;
            m_cboStyle.SelectedIndexChanged += m_cboStyle_SelectedIndexChanged;

            m_lstDisplay.SelectedIndexChanged += m_lstDisplay_SelectedIndexChanged;
        }

        /// <summary>
        /// Detaches exactly the handlers attached in the constructor; called from Dispose when
        /// disposing.
        /// </summary>
        private void PerformDispose()
        {
            m_cboBackground.DrawItem -= ColorDrawItemEvent;
            m_cboForeground.DrawItem -= ColorDrawItemEvent;
            m_cboFont.DrawItem -= m_cboFont_DrawItem;
            m_cboStyle.DrawItem -= m_cboStyle_DrawItem;

            m_btnBackground.Click -= m_btnBackground_Click;
            m_btnDefault.Click -= m_btnDefault_Click;
            m_btnForeground.Click -= m_btnForeground_Click;

            m_cboBackground.SelectedIndexChanged -= m_cboBackground_SelectedIndexChanged;
            m_cboFont.SelectedIndexChanged -= m_cboFont_SelectedIndexChanged;
            m_cboForeground.SelectedIndexChanged -= m_cboForeground_SelectedIndexChanged;
            m_cboSettings.SelectedIndexChanged -= m_cboSettings_SelectedIndexChanged;
            m_cboSize.SelectedIndexChanged -= m_cboSize_SelectedIndexChanged;
            m_cboStyle.SelectedIndexChanged -= m_cboStyle_SelectedIndexChanged;

            m_lstDisplay.SelectedIndexChanged -= m_lstDisplay_SelectedIndexChanged;
        }
        #endregion

        #region Draw Item Events
        /// <summary>
        /// Draws the individual color items to the combobox
        /// </summary>
        private void ColorDrawItemEvent(object sender, DrawItemEventArgs e)
        {
            var cb = (ComboBox)sender;

            // Index is -1 when there is no item to paint, and then nothing is drawn.
            if (e.Index >= 0)
            {
                // Each slot holds a Color once UpdateControlsDisplayed has filled slot 0 with the
                // element's default.
                var color = (Color)cb.Items[e.Index];

                e.DrawBackground();

                // A 12x12 swatch inset one pixel from the top-left corner; the text starts at x +
                // 15, just right of the swatch and its border.
                var colorRect = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1, 12, 12);
                var textRect = new Rectangle(e.Bounds.X + 15, e.Bounds.Y, e.Bounds.Width - 15, e.Bounds.Height);

                Brush sb = new SolidBrush(color);
                e.Graphics.FillRectangle(sb, colorRect);
                // This brush is created per item and disposed; the system brushes used below are
                // shared and are not disposed.
                sb.Dispose();
                e.Graphics.DrawRectangle(Pens.Black, colorRect);

                // Selected rows use the highlight text color so the label stays readable on the
                // highlight background.
                sb = ((e.State & DrawItemState.Selected) == 0 ? SystemBrushes.WindowText : SystemBrushes.HighlightText);
                e.Graphics.DrawString(GetColorDropdownText(e.Index), e.Font, sb, textRect);

                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// Maps a combo index to its label: 0 gives the default text, CUSTOM_INDEX the custom text,
        /// and any other index the serialized palette color at index - 1, e.g. index 13 gives
        /// COLORS[12], Yellow.
        /// </summary>
        private static string GetColorDropdownText(int index)
        {
            if (index == DEFAULT_INDEX)
            {
                return Resource1.ControlColorDefault;
            }
            else if (CUSTOM_INDEX == index)
            {
                return Resource1.ControlColorCustom;
            }
            else
            {
                return CyColorSerializer.Serialize(COLORS[index - 1]);
            }
        }

        /// <summary>
        /// Draws each font name, in bold when its family measures as fixed-width, matching the
        /// "bold indicates fixed-width" label.
        /// </summary>
        private void m_cboFont_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                e.DrawBackground();

                Brush brush = ((e.State & DrawItemState.Selected) == 0 ? SystemBrushes.WindowText : SystemBrushes.HighlightText);
                FontFamily ff = new FontFamily((string) m_cboFont.Items[e.Index]);
                FontStyle fs = e.Font.Style;


                // The combo's style may not exist in this family, so the family's first available
                // style is used to keep the Font constructor valid.
                if (!ff.IsStyleAvailable(fs))
                {
                    fs = CyBasic.GetFirstAvailableStyle(ff);
                }

                // A 10-point sample measures "WW" and "ii"; in a fixed-width font both strings get
                // the same size, so equal results mark the family as fixed-width.
                Font testFont = new Font(ff, 10, fs);
                if (e.Graphics.MeasureString("WW", testFont) == e.Graphics.MeasureString("ii", testFont))
                {
                    fs |= FontStyle.Bold;
                }

                // Adding Bold can give a style the family lacks, so availability is checked again.
                if (!ff.IsStyleAvailable(fs))
                {
                    fs = CyBasic.GetFirstAvailableStyle(ff);
                }                
                
                // The name is drawn in the combo's own family and size with the style worked out
                // above; the listed family only decides that style.
                Font font = new Font(e.Font.FontFamily, e.Font.Size, fs);
                e.Graphics.DrawString(ff.Name, font, brush, e.Bounds, StringFormat.GenericDefault);
                // The font, the sample font and the family are created for every drawn row, so
                // each is disposed here.
                font.Dispose();
                testFont.Dispose();
                ff.Dispose();
                e.DrawFocusRectangle();
            }
        }
        
        /// <summary>
        /// Draws the style combo as a checklist while open and as a text summary of the Tag flags
        /// while closed.
        /// </summary>
        private void m_cboStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            var style = SelectedFontStyle;
            // Only rows of the open list get checkboxes; the closed box and index -1 fall through
            // to the summary branch.
            if (m_cboStyle.DroppedDown && e.Index >= 0)
            {
                // Items are CyComboItem<FontStyle> wrappers; Item is the single flag that row
                // toggles.
                var item = (((CyComboItem<FontStyle>)m_cboStyle.Items[e.Index])).Item;

                e.DrawBackground();

                var checkBoxPoint = new Point(e.Bounds.X + 1, e.Bounds.Y + 1);
                var textRect = new Rectangle(e.Bounds.X + 15, e.Bounds.Y, e.Bounds.Width - 15, e.Bounds.Height);

                // A row shows as checked when its flag is set in the style currently held in Tag.
                if ((style & item) > 0)
                {
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, checkBoxPoint, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
                }
                else
                {
                    CheckBoxRenderer.DrawCheckBox(e.Graphics, checkBoxPoint, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                }

                var brush = ((e.State & DrawItemState.Selected) == 0 ? SystemBrushes.WindowText : SystemBrushes.HighlightText);
                e.Graphics.DrawString(m_cboStyle.Items[e.Index].ToString(), e.Font, brush, textRect);

                e.DrawFocusRectangle();
            }
            else
            {
                #region Text to be Displayed

                string styleText;
                if (style == FontStyle.Regular)
                {
                    styleText = "Regular";
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    if ((style & FontStyle.Bold) > 0)
                    {
                        sb.Append("Bold | ");
                    }

                    if ((style & FontStyle.Italic) > 0)
                    {
                        sb.Append("Italic | ");
                    }

                    if ((style & FontStyle.Strikeout) > 0)
                    {
                        sb.Append("Strikeout | ");
                    }

                    if ((style & FontStyle.Underline) > 0)
                    {
                        sb.Append("Underline | ");
                    }

                    // Each set flag appends "Name | "; cutting the last two characters drops the
                    // final "| ", e.g. Bold with Italic builds "Bold | Italic | " and shows "Bold
                    // | Italic ".
                    styleText = sb.ToString(0, sb.Length - 2);
                }

                #endregion

                e.DrawBackground();
                e.Graphics.DrawString(styleText, e.Font, SystemBrushes.WindowText, e.Bounds);
                e.DrawFocusRectangle();
            }
        }
        #endregion

        #region [Private Methods]
        /// <summary>
        /// Builds one working copy for each setting key of the group, carrying its display name,
        /// its enablement and the current colors with a cloned font.
        /// </summary>
        private void SetupMap(ICyFontColorSettings group)
        {
            foreach (var key in group.SettingKeys)
            {
                m_map.Add(
                    GetMapKey(group, key),
                    new CyFontColorGroup(
                        key,
                        group.DisplayName(key),
                        group.Enablement(key),
                        new CyFontColor(
                            group[key].Foreground,
                            group[key].Background,
                            (Font) group[key].FontType.Clone()
                            )
                        )
                    );
            }
        }

        /// <summary>
        /// Removes the entries SetupMap created; the keys are rebuilt the same way, so this relies
        /// on the group's SettingKeys being the same as when it was added.
        /// </summary>
        private void UnmapGroup(ICyFontColorSettings group)
        {
            foreach (var key in group.SettingKeys)
            {
                m_map.Remove(GetMapKey(group, key));
            }
        }

        /// <summary>
        /// Joins group key and setting key with a hyphen, e.g. group "A" and key "B" give "A-B".
        /// </summary>
        private static string GetMapKey(ICyFontColorSettings group, string fcKey)
        {
            return group.Key + "-" + fcKey;
        }

        private ICyFontColorSettings SelectedGroup
        {
            get
            {
                // With nothing selected but groups present, the first is selected; this raises the
                // settings combo's SelectedIndexChanged, whose handler has no suspension check.
                // With no groups the getter returns null.
                if (m_cboSettings.SelectedIndex < 0 &&
                    m_cboSettings.Items.Count > 0)
                {
                    m_cboSettings.SelectedIndex = DEFAULT_INDEX;
                }
                return (ICyFontColorSettings)m_cboSettings.SelectedItem;
            }
            set { m_cboSettings.SelectedItem = value; }
        }

        private CyFontColorGroup SelectedFontColorGroup
        {
            get
            {
                // Same auto-select rule for the element list; returns null when the list is empty.
                if (m_lstDisplay.SelectedIndex < 0 &&
                    m_lstDisplay.Items.Count > 0)
                {
                    m_lstDisplay.SelectedIndex = DEFAULT_INDEX;
                }

                return (CyFontColorGroup)m_lstDisplay.SelectedItem;
            }
        }

        private FontFamily SelectedFontFamily
        {
            // Each read builds a new FontFamily from the selected name; the setter selects by
            // family name.
            get { return new FontFamily((string)m_cboFont.SelectedItem); }
            set { m_cboFont.SelectedItem = value.Name; }
        }

        private float SelectedFontSize
        {
            get { return float.Parse((string)m_cboSize.SelectedItem); }
            set { m_cboSize.SelectedItem = value.ToString(); }
        }

        private FontStyle SelectedFontStyle
        {
            // Backed by the style combo's Tag, not its selection; see the constructor.
            get { return (FontStyle)m_cboStyle.Tag; }
            set { m_cboStyle.Tag = value; }
        }

        private Color SelectedForegroundColor
        {
            // Slot 0 holds the element's default color once filled, so selecting "Default" reads
            // that color here.
            get { return (Color)m_cboForeground.SelectedItem; }
            set
            {
                // Matches by Color.Name starting at slot 0, so a value equal to the default color
                // selects the default slot even when it is also in the palette.
                foreach (var color in m_cboForeground.Items)
                {
                    if (((Color)color).Name == value.Name)
                    {
                        m_cboForeground.SelectedItem = color;
                        return;
                    }
                }

                // Seventeen items means no custom slot yet, so one is appended; afterwards the
                // same slot is overwritten, e.g. a picked non-palette color always ends up in
                // Items[17].
                if (m_cboForeground.Items.Count == COLORS.Length + 1)
                {
                    m_cboForeground.Items.Add(value);
                }

                m_cboForeground.Items[CUSTOM_INDEX] = value;
                m_cboForeground.SelectedIndex = CUSTOM_INDEX;
            }
        }

        private Color SelectedBackgroundColor
        {
            get { return (Color)m_cboBackground.SelectedItem; }
            set
            {
                // Same matching and custom-slot handling as SelectedForegroundColor, applied to
                // the background combo.
                foreach (var color in m_cboBackground.Items)
                {
                    if (((Color)color).Name == value.Name)
                    {
                        m_cboBackground.SelectedItem = color;
                        return;
                    }
                }

                if (m_cboBackground.Items.Count == COLORS.Length + 1)
                {
                    m_cboBackground.Items.Add(value);
                }

                m_cboBackground.Items[CUSTOM_INDEX] = value;
                m_cboBackground.SelectedIndex = CUSTOM_INDEX;
            }
        }

        private void m_cboSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the element list and the editors for the chosen group; this handler runs
            // even inside suspended scopes.
            UpdateControlsDisplayed(SelectedGroup);
        }

        private void m_lstDisplay_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loads the newly selected element of the current group into the editors.
            UpdateControlsDisplayed(SelectedGroup, SelectedFontColorGroup);
        }

        private void UpdateControlsDisplayed(ICyFontColorSettings group)
        {
            using (m_suspend.Suspend())
            {
                SelectedGroup = group;
                m_lstDisplay.Items.Clear();
                // The list holds the working copies themselves, in SettingKeys order, so list
                // selection maps straight to the m_map entry being edited.
                foreach (var key in group.SettingKeys) { m_lstDisplay.Items.Add(m_map[GetMapKey(group, key)]); }
                m_lstDisplay.SelectedIndex = DEFAULT_INDEX;

                UpdateControlsDisplayed(group, SelectedFontColorGroup);
            }
        }

        /// <summary>
        /// Loads one element into the editors, all inside a suspension so the assignments below do
        /// not fire the edit handlers' write-back.
        /// </summary>
        private void UpdateControlsDisplayed(ICyFontColorSettings group, CyFontColorGroup fc)
        {
            using (m_suspend.Suspend())
            {
                // The default slots are set first so that the color setters' name match can pick
                // slot 0 when the element uses its default.
                m_cboForeground.Items[DEFAULT_INDEX] = group.GetDefault(fc.Key).Foreground;
                m_cboBackground.Items[DEFAULT_INDEX] = group.GetDefault(fc.Key).Background;

                // Clearing also clears the style selection, so after each refresh choosing the
                // same style entry again still raises SelectedIndexChanged and toggles the flag
                // back.
                m_cboStyle.Items.Clear();
                // Only styles the element's current family supports are offered.
                if (fc.Settings.FontType.FontFamily.IsStyleAvailable(FontStyle.Bold))
                {
                    m_cboStyle.Items.Add(new CyComboItem<FontStyle>(FontStyle.Bold, "Bold"));
                }

                if (fc.Settings.FontType.FontFamily.IsStyleAvailable(FontStyle.Italic))
                {
                    m_cboStyle.Items.Add(new CyComboItem<FontStyle>(FontStyle.Italic, "Italic"));
                }

                if (fc.Settings.FontType.FontFamily.IsStyleAvailable(FontStyle.Strikeout))
                {
                    m_cboStyle.Items.Add(new CyComboItem<FontStyle>(FontStyle.Strikeout, "Strikeout"));
                }

                if (fc.Settings.FontType.FontFamily.IsStyleAvailable(FontStyle.Underline))
                {
                    m_cboStyle.Items.Add(new CyComboItem<FontStyle>(FontStyle.Underline, "Underline"));
                }

                SelectedFontFamily = fc.Settings.FontType.FontFamily;
                SelectedFontSize = fc.Settings.FontType.Size;
                SelectedFontStyle = fc.Settings.FontType.Style;
                SelectedForegroundColor = fc.Settings.Foreground;
                SelectedBackgroundColor = fc.Settings.Background;

                // Each editor is enabled only when its EnablementOpts flag is set; the Custom
                // buttons follow through their data bindings.
                m_cboForeground.Enabled = ((fc.Enablement & CyFontColorGroup.EnablementOpts.FORE) != 0);
                m_cboBackground.Enabled = ((fc.Enablement & CyFontColorGroup.EnablementOpts.BACK) != 0);
                m_cboSize.Enabled = ((fc.Enablement & CyFontColorGroup.EnablementOpts.SIZE) != 0);
                m_cboFont.Enabled = ((fc.Enablement & CyFontColorGroup.EnablementOpts.FONT) != 0);
                // The style combo is also disabled when the family offers no styles at all.
                m_cboStyle.Enabled = ((m_cboStyle.Items.Count > 0) && (fc.Enablement & CyFontColorGroup.EnablementOpts.STYLE) != 0);
                // Repaints the closed box, whose text comes from Tag rather than from a selected
                // item.
                m_cboStyle.Invalidate();
                
                // The preview shows the working copy, not the saved settings.
                m_lblPreview.Font = fc.Settings.FontType;
                m_lblPreview.BackColor = fc.Settings.Background;
                m_lblPreview.ForeColor = fc.Settings.Foreground;
            }
        }

        /// <summary>
        /// Resets every element of the selected group, not only the selected one, in the working
        /// copies only; nothing is saved until OnApplyOk.
        /// </summary>
        private void m_btnDefault_Click(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            var group = SelectedGroup;
			foreach (string key in group.SettingKeys) {
                CyFontColor c = group.GetDefault(key);
                CyFontColorGroup fcg = m_map[GetMapKey(group, key)];

                fcg.Settings.Background = c.Background;
                fcg.Settings.Foreground = c.Foreground;
                // The font is cloned so the working copy doesn't share the default's Font object.
                fcg.Settings.FontType = (Font)c.FontType.Clone();
            }

            OnDirty(EventArgs.Empty);
        }

        private void m_cboSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            // Size applies to every element of the selected group; see UpdateFontForGroup.
            UpdateFontForGroup(SelectedGroup, SelectedFontFamily, SelectedFontSize);
            OnDirty(EventArgs.Empty);
        }

        private void m_cboFont_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            // A family change applies to every element of the selected group, together with the
            // current size.
            UpdateFontForGroup(SelectedGroup, SelectedFontFamily, SelectedFontSize);
            OnDirty(EventArgs.Empty);
        }

        /// <summary>
        /// Gives each element of the group the same family and size while keeping its own style;
        /// UpdateFont falls back per element if the family lacks that style.
        /// </summary>
        private void UpdateFontForGroup(ICyFontColorSettings group, FontFamily family, float size)
        {
            foreach (var key in group.SettingKeys)
            {
                var fc = m_map[GetMapKey(group, key)];
                var style = fc.Settings.FontType.Style;
                UpdateFont(fc, family, size, style);
            }
        }

        private void m_cboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            // Style changes apply only to the selected element, unlike family and size.
            var fcg = SelectedFontColorGroup;

            // XOR toggles the chosen flag: Bold|Italic with Italic chosen gives Bold, Bold with
            // Italic gives Bold|Italic; no selection gives Regular.
            var newStyle = m_cboStyle.SelectedItem == null
                                            ? 0
                                            : fcg.Settings.FontType.Style ^
                                              (((CyComboItem<FontStyle>)m_cboStyle.SelectedItem).Item);
            UpdateFont(fcg, fcg.Settings.FontType.FontFamily, fcg.Settings.FontType.Size, newStyle);
            OnDirty(EventArgs.Empty);
            m_cboStyle.Invalidate();
        }

        /// <summary>
        /// Replaces the element's font; if the family lacks the requested style, the first
        /// available one is used instead, so a toggle can come out different from what was asked.
        /// </summary>
        private static void UpdateFont(CyFontColorGroup fc, FontFamily family, float size, FontStyle style)
        {
            if (!family.IsStyleAvailable(style))
            {
                style = CyBasic.GetFirstAvailableStyle(family);
            }
            fc.Settings.FontType = new Font(family, size, style);
        }

        private void m_cboForeground_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            var fcg = SelectedFontColorGroup;
            // Stores the chosen slot's color, which for slot 0 is the element's default color
            // itself.
            fcg.Settings.Foreground = SelectedForegroundColor;
            OnDirty(EventArgs.Empty);
        }

        private void m_btnForeground_Click(object sender, EventArgs e)
        {
            var fcg = SelectedFontColorGroup;
            // Opens the color prompt starting from the current color; on success OnDirty refreshes
            // the combo, which places a non-palette color in the custom slot.
            CyRsltOrErr<Color> res = WellaTo.MainFramework.PromptForCustomColor(this, fcg.Settings.Foreground);
            if (res.IsOk)
            {
                fcg.Settings.Foreground = res.Value;
                OnDirty(EventArgs.Empty);
            }
        }

        private void m_cboBackground_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            var fcg = SelectedFontColorGroup;
            // Stores the chosen slot's color, which for slot 0 is the element's default color
            // itself.
            fcg.Settings.Background = SelectedBackgroundColor;
            OnDirty(EventArgs.Empty);
        }

        private void m_btnBackground_Click(object sender, EventArgs e)
        {
            var fcg = SelectedFontColorGroup;
            // Same flow as the foreground button, for the background color.
            CyRsltOrErr<Color> res = WellaTo.MainFramework.PromptForCustomColor(this, fcg.Settings.Background);
            if (res.IsOk)
            {
                fcg.Settings.Background = res.Value;
                OnDirty(EventArgs.Empty);
            }
        }
        #endregion

        #region [Public Methods]
        public void AddFontColorGroup(ICyFontColorSettings group)
        {
            // Working copies are created before the combo entry is added, because selecting the
            // first entry runs the settings handler, which reads m_map.
            SetupMap(group);
            m_groups.Add(group.ToString(), group);

            using (m_suspend.Suspend())
            {
                // The settings combo is sorted, so the group is placed by its text and index 0 is
                // the first entry in that order, not the first group added.
                m_cboSettings.Items.Add(group);
                if (m_cboSettings.SelectedIndex < 0)
                {
                    m_cboSettings.SelectedIndex = DEFAULT_INDEX;
                }
            }
        }

        public void RemoveFontColorGroup(ICyFontColorSettings group)
        {
            // The working copies and registry entry go first; the settings combo is then updated
            // under suspension.
            UnmapGroup(group);
            m_groups.Remove(group.ToString());

            using (m_suspend.Suspend())
            {
                m_cboSettings.Items.Remove(group);
                // If the removed group was selected, the first remaining group is selected
                // instead.
                if (m_cboSettings.SelectedIndex < 0 &&
                    m_cboSettings.Items.Count > 0)
                {
                    m_cboSettings.SelectedIndex = DEFAULT_INDEX;
                }
            }
        }
        #endregion

        #region [ICyOptionsControl Implementation]
        protected virtual void OnDirty(EventArgs e)
        {
            // The editors are redrawn from the working copy before Dirty is raised, so preview and
            // color slots are current for subscribers; overrides should keep this refresh.
            UpdateControlsDisplayed(SelectedGroup, SelectedFontColorGroup);
            CyBasic.RaiseEvent(Dirty, this, e);
        }

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Copies every working copy back into its group's settings and saves each group once; the
        /// group then holds the same Font object as the working copy.
        /// </summary>
        public void OnApplyOk()
        {
            foreach (var group in m_groups.Values)
            {
                foreach (var key in group.SettingKeys)
                {
                    var mapKey = GetMapKey(group, key);
                    group[key].FontType = m_map[mapKey].Settings.FontType;
                    group[key].Background = m_map[mapKey].Settings.Background;
                    group[key].Foreground = m_map[mapKey].Settings.Foreground;
                }

                group.Save();
            }
        }

        public void ResetToDefaults()
        {
            // Unlike the Use Defaults button, this resets every group, stored settings and working
            // copies alike, and saves at once; StartUp first fills the font list if the control
            // has not loaded yet.
            StartUp();
            foreach (var group in m_groups.Values)
            {
                foreach (string key in group.SettingKeys)
                {
                    string mapKey = GetMapKey(group, key);
                    CyFontColor fc = group[key];
                    CyFontColor fcChanges = m_map[mapKey].Settings;
                    CyFontColor fcDef = group.GetDefault(key);
                    
                    fc.Background = fcChanges.Background = fcDef.Background;
                    // Stored settings, working copy and default share one Font object here rather
                    // than a clone.
                    fc.FontType = fcChanges.FontType = fcDef.FontType;
                    fc.Foreground = fcChanges.Foreground = fcDef.Foreground;
                }

                group.Save();
            }

            UpdateControlsDisplayed(SelectedGroup, SelectedFontColorGroup);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Each time the page is shown, the working copies are reloaded from the stored
            // settings, so edits not applied through OnApplyOk are dropped.
            if (Visible)
            {
                foreach (var group in m_groups.Values)
                {
                    foreach (var key in group.SettingKeys)
                    {
                        var fcg = m_map[GetMapKey(group, key)].Settings;
                        fcg.FontType = group[key].FontType;
                        fcg.Background = group[key].Background;
                        fcg.Foreground = group[key].Foreground;
                    }
                }

                UpdateControlsDisplayed(SelectedGroup, SelectedFontColorGroup);
            }
        }
        #endregion

        #region [OnLoad, Dispose]
        protected override void OnLoad(EventArgs e)
        {
            // StartUp runs before base.OnLoad so Load subscribers see the lists already filled.
            StartUp();
            base.OnLoad(e);
        }

        private void StartUp()
        {
            // The empty font list marks the first call; later calls, such as from ResetToDefaults,
            // do nothing.
            if (m_cboFont.Items.Count == 0)
            {
                using (m_suspend.Suspend())
                {
                    // Fills the list with installed family names, then selects the first font and
                    // group and fills the element list; at least one group must have been added
                    // before this point.
                    foreach (var family in FontFamily.Families) { m_cboFont.Items.Add(family.Name); }
                    m_cboFont.SelectedIndex = DEFAULT_INDEX;
                    m_cboSettings.SelectedIndex = DEFAULT_INDEX;
                    UpdateControlsDisplayed(SelectedGroup);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached only on explicit disposal, before the designer components
                // are disposed.
                PerformDispose();
            }

            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
