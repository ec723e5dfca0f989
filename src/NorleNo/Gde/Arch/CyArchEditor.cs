/*
 * Hosts the architecture-diagram editor on the shared schematic editor, adding a per-shape
 * comma-separated tag list to the format properties and refreshing the page shape whenever
 * document properties change. The constructor and Dispose subscribe and unsubscribe the same
 * property-change handler, so the pair must stay matched. The Disabled region holds batch helpers
 * for the diagram: finding wires, renaming names and keywords, naming switch instances after their
 * two nets, writing a wire-name report, and recolouring shape styles.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NorleNo.Gde.Arch
{
    public class CyArchEditor : CySchematicEditor<CyArchDocument, CySchematic>
    {
        public CyArchEditor(CyPrjMgmtProject project, WellaTo framework, CySheet sheet, CyArchDocument parent)
            : base(project, framework, sheet, parent, false)
        {
            // The handler is detached in Dispose; without that, the document's property events
            // would keep this editor alive after it closes.
            Model.DocProps.PropertyChanged += docProps_PropertyChanged;
        }

        protected override void PerformUpdateFromPerferences()
        {
            Sheet.PageShape.UpdateFromPreferences();
        }

        private void docProps_PropertyChanged(object sender, CyDocPropEventArgs e)
        {
            // The cache is cleared before the refresh so the page shape reads current preference
            // values rather than cached ones.
            var arch_shape_pref = (GarreTecShapePreferences)Parent.ArchShapePreference;
            arch_shape_pref.ClearCache();
            PerformUpdateFromPerferences();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Model.DocProps.PropertyChanged -= docProps_PropertyChanged;
            }

            base.Dispose(disposing);
        }

        protected override CyPopupMenu GetShapePopupMenu(WellaTo framework, CyShape[] selectedShapes, Point loc)
        {
            CyPopupMenu popupMenu = base.GetShapePopupMenu(framework, selectedShapes, loc);

            // The format-shape command goes on the popup only when exactly one shape is selected
            // and that shape is a wire.
            if (selectedShapes.Length == 1)
            {
                IValleRixShape shape = (IValleRixShape)selectedShapes[0];


                if (shape is CyWireShape)
                {
                    CyButtonCommand cmd = (CyButtonCommand)framework.GetCommand(ValleRixPlugin.FormatShapeId);
                    popupMenu.CommandLinks.Add(cmd.CreateCommandLink(true));
                }
            }

            return popupMenu;
        }

        protected override bool IsValid(CyCommandID commandId)
        {
            if (commandId == ValleRixPlugin.FormatShapeId)
            {
                // The command counts as enabled whenever any shape is selected, whatever its kind
                // or the number selected.
                return Sheet.Canvas.SelectedShapesCount > 0;
            }

            return base.IsValid(commandId);
        }

        protected override IEnumerable<CyPropDescriptor> AdditionalFormatDesc(CyShape shape)
        {
            // The base descriptors are copied into a new vector, so adding the tag descriptor does
            // not touch the base sequence.
            CyVector<CyPropDescriptor> pds = new CyVector<CyPropDescriptor>(base.AdditionalFormatDesc(shape));
            CyCarton carton = shape.Tag as CyCarton;

            // The descriptor starts from the carton's current tag string, sits in the Advanced
            // category, uses ShapeTagPropValidator, and is serialized per instance.
            CyPropDescriptor shapeTagPds = new CyPropDescriptor(typeof(string),
                                                                ValleRixResource.ShapeTags,
                                                                carton.ShapeTagsAsString,
                                                                ValleRixResource.ShapeTagsDesc,
                                                                ValleRixResource.Advanced,
                                                                null,
                                                                null,
                                                                ShapeTagPropValidator,
                                                                false,
                                                                null,
                                                                CySerializationMode.PerInstance,
                                                                ValleRixResource.ShapeTags
                                                                );

            pds.Add(shapeTagPds);
            return pds;
        }

        /// <summary>
        /// Accepts every value with the Ok message, so any string can be entered; splitting and
        /// trimming happen later in ApplyAdditionalFormatDescChanges.
        /// </summary>
        private bool ShapeTagPropValidator(PropertyDescriptor pd, object value, out string msg)
        {
            msg = CyErr.Ok.Message;
            return true;
        }

        protected override bool AdditionalFormatDescChanged(PropertyDescriptorCollection descriptors)
        {
            bool changed = false;

            PropertyDescriptor shapeTagPd = descriptors.Find(ValleRixResource.ShapeTags, false);
            if (shapeTagPd != null)
            {
                // ShouldSerializeValue reports whether the tag value differs from its default; the
                // result is ORed with the base check, so either source marks the set as changed.
                changed = descriptors[ValleRixResource.ShapeTags].ShouldSerializeValue(null);
            }

            return changed || base.AdditionalFormatDescChanged(descriptors);
        }

        protected override void ApplyAdditionalFormatDescChanges(CyShape shape, PropertyDescriptorCollection descriptors)
        {
            // The changed check runs again here, so tags are rewritten only when some format value
            // was changed.
            if (AdditionalFormatDescChanged(descriptors))
            {
                CyCarton carton = shape.Tag as CyCarton;
                PropertyDescriptor shapeTagPd = descriptors.Find(ValleRixResource.ShapeTags, false);
                if (shapeTagPd != null)
                {
                    CyMetaPropDescriptor thePd = (CyMetaPropDescriptor)shapeTagPd;
                    if (thePd.GetValue(null) != null)
                    {
                        string shapeTagsStr = (string)thePd.GetValue(null);
                        // Splitting drops empty pieces before trimming, so " a, b ,,c" gives "a",
                        // "b", "c", but "a, ,b" keeps an empty string in the middle, because the
                        // space-only piece is trimmed after the split.
                        string[] shapeTags = shapeTagsStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < shapeTags.Length; i++)
                        {
                            shapeTags[i] = shapeTags[i].Trim();
                        }

                        carton.ShapeTags = shapeTags;
                    }
                }
            }

            // The base changes are applied whether or not the tags changed.
            base.ApplyAdditionalFormatDescChanges(shape, descriptors);
        }

        #region Disabled

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void FindWire(string wireName)
        {
            // Each wire whose effective name matches replaces the selection and is scrolled to, so
            // with several matches the last one ends up selected.
            CyCanvas canvas = Model.SheetMgr.ActiveSheet.Canvas;
            foreach (CyShape shape in canvas.Shapes)
            {
                CyWireShape wire = shape as CyWireShape;
                if (wire != null)
                {
                    if (wire.EffectiveName == wireName)
                    {
                        canvas.SetSelectedItems(CySelectionType.New, shape);
                        canvas.ScrollToShapes(new CyShape[] { shape });
                    }
                }
            }

        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void Rename(string oldName, string newName)
        {
            CyInst instanceFound = null;
            int count = 0;
            foreach (CyShape shape in Model.SheetMgr.ActiveSheet.Canvas.Shapes)
            {
                // The counter is reset for each shape, so keywords are rewritten only on shapes
                // where something was renamed.
                count = 0;

                //set new value with keyword
                List<string> keys = new List<string>(shape.Keywords);

                for (int i = 0; i < keys.Count; i ++)
                {
                    string key = keys[i].Trim();

                    // A keyword of the form "prefix:oldName" keeps its prefix and gets the new
                    // name, so "net:A" becomes "net:B"; every edit is counted.
                    if (key.EndsWith(":" + oldName))
                    {
                        // Only the first colon-separated piece is kept as the prefix, so "a:b:old"
                        // becomes "a:new".
                        string[] temp = key.Split(':');
                        keys[i] = temp[0] + ":" + newName;
                        count++;
                    }
                    else if (key.Equals(oldName))
                    {
                        // A bare keyword equal to the old name is replaced in the list and
                        // counted, so it is written back.
                        keys[i] = newName;
                        count++;
                    }
                }

                if (count > 0)
                {
                    // The keyword list is cleared and rebuilt whole, keeping the order of the
                    // edited list.
                    shape.ClearKeywords();
                    shape.AddKeywords(keys);
                }

                //set new name
                CyWireShape wire = shape as CyWireShape;
                if (wire != null)
                {
                    if (wire.UserName.CanonicalName == oldName)
                    {
                        wire.SetUserName(newName);
                        // Renaming a wire calls NameSwitches, which calls Rename again for each
                        // switch whose expected name changed, so one rename can cascade through
                        // several switches.
                        NameSwitches();
                    }
                }
                CyInstShape inst = shape as CyInstShape;
                if (inst != null)
                {
                    if (inst.Instance.GetUserGivenName() == oldName)
                    {
                        // If several instances carry the old name, the last one found in shape
                        // order is kept.
                        instanceFound = inst.Instance;
                    }
                }
            }

            if (instanceFound != null)
            {
                // The instance itself is not renamed here: the new name is put on the clipboard,
                // the instance is shown, and its configure command is raised.
                Clipboard.SetText(newName);
                CyDocLoc loc = instanceFound.CreateDocLoc();
                ICyLocDocument doc = this.Parent;
                doc.GoToLocs(new List<CyDocLoc> { loc });

                this.Framework.RaiseCommand(NorleNo.Common.Db.GarreTec.CyInstShape.ConfigureId);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void NameSwitches()
        {
            // Only instances of these four component names are treated as switches.
            List<string> compNames = new List<string>() { "LargeCornerSwitch", "LargeLineSwitch", "SmallCornerSwitch", "SmallLineSwitch" };
            Dictionary<string, CyInst> _dict = new Dictionary<string, CyInst>();

            foreach (CyShape shape in Model.SheetMgr.ActiveSheet.Canvas.Shapes)
            {
                CyInstShape instShape = shape as CyInstShape;
                if (instShape != null)
                {
                    if (compNames.Contains(instShape.Instance.ComponentName))
                    {
                        List<string> netNames = new List<string>();
                        foreach (CyInstTerminal term in instShape.Instance.Terminals)
                        {
                            // The first two terminals give the switch its name; fewer than two
                            // terminals makes the indexing below throw.
                            netNames.Add(term.SigSeg.Name);
                        }

                        string leftNet, rightNet;
                        // The two net names are ordered by CompareTo, so nets "VDD" and "GND" give
                        // "GND_x_VDD" whatever the terminal order.
                        if (netNames[0].CompareTo(netNames[1]) < 0)
                        {
                            leftNet = netNames[0];
                            rightNet = netNames[1];
                        }
                        else
                        {
                            leftNet = netNames[1];
                            rightNet = netNames[0];
                        }
                        string expectedName = string.Format("{0}_x_{1}", leftNet, rightNet);
                        if (expectedName != instShape.Instance.GetUserGivenName())
                        {
                            // Renames are gathered first and applied afterwards, so shapes are not
                            // renamed during this scan; two switches with the same expected name
                            // make Add throw.
                            _dict.Add(expectedName, instShape.Instance);
                        }
                    }
                }
            }

            foreach(var pair in _dict)
            {
                Rename(pair.Value.GetUserGivenName(), pair.Key);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void GenerateWireNamesFile()
        {
            // The sorted dictionary serves as a sorted set of distinct wire names; the values are
            // unused.
            SortedDictionary<string, string> _dict = new SortedDictionary<string, string>();

            foreach (CyShape shape in Model.SheetMgr.ActiveSheet.Canvas.Shapes)
            {
                CyWireShape wire = shape as CyWireShape;
                if (wire != null)
                {
                    string wireName = wire.EffectiveName;
                    _dict[wireName] = null;
                }
            }

            string fileName = @"..\..\..\..\common\info\analog_device_viewer_wires.txt";
            StringBuilder sb = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();

            // The reference text is read once and shrinks as lines matching a wire are blanked
            // out, so later names are tested against what is left.
            string text = File.ReadAllText(fileName);
            foreach (string wireName in _dict.Keys)
            {
                sb.AppendLine(wireName);

                // The wire name is escaped before it is inserted into the pattern, so it matches
                // literally; \W on both sides means a name at the very start or end
                // of a line never matches.
                var pattern = string.Format(@"^.*\W{0}\W.*$", Regex.Escape(wireName));
                var regex = new Regex(pattern, RegexOptions.Multiline);
                if (!regex.IsMatch(text))
                {
                    sb1.AppendLine(wireName);
                }
                else
                {
                    // Multiline ^ and $ with .* blank each matching line but leave its line break,
                    // so the text keeps its line count and ends up holding only lines that named
                    // no wire.
                    text = regex.Replace(text, string.Empty);
                }
            }
            // The report is the leftover reference text followed by a heading and the wire names
            // no line mentioned.
            string textReport = text + System.Environment.NewLine + System.Environment.NewLine +
                "Missing Wire Names:" + System.Environment.NewLine + System.Environment.NewLine +
                sb1.ToString();

            // FileMode.Create overwrites an existing file; this one receives the sorted list of
            // all wire names.
            using (FileStream fs = new FileStream(@"C:\wire_names_in_diagram.txt", FileMode.Create, FileAccess.ReadWrite))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(sb.ToString());
                }
            }

            using (FileStream fs = new FileStream(@"C:\wire_names_report.txt", FileMode.Create, FileAccess.ReadWrite))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(textReport);
                }
            }

        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void UpdateColorInDiagram(Color oldColor, Color newColor)
        {
            foreach (CyShape shape in Model.SheetMgr.ActiveSheet.Canvas.Shapes)
            {
                UpdateStyleColor(shape, oldColor, newColor);
                // Each top-level shape is recoloured, then every shape reached by Apply, so nested
                // shapes are covered too.
                shape.Apply(delegate(CyShape subShape)
                {
                    UpdateStyleColor(subShape, oldColor, newColor);
                });
            }
        }

        private void UpdateStyleColor(CyShape shape, Color oldColor, Color newColor)
        {
            // The five states are filled in a fixed order (active, disabled, editing, normal,
            // selected) and passed together in SetAllStyles.
            CyStyle[] styles = new CyStyle[5];

            styles[0] = UpdateStyleColor(shape.StyleActive, oldColor, newColor);
            styles[1] = UpdateStyleColor(shape.StyleDisabled, oldColor, newColor);
            styles[2] = UpdateStyleColor(shape.StyleEditing, oldColor, newColor);
            styles[3] = UpdateStyleColor(shape.StyleNormal, oldColor, newColor);
            styles[4] = UpdateStyleColor(shape.StyleSelected, oldColor, newColor);

            shape.SetAllStyles(styles);
        }

        private CyStyle UpdateStyleColor(CyStyle style, Color oldColor, Color newColor)
        {
            Pen newPen;
            Brush newBrush;

            // Only red, green and blue are compared and alpha is ignored, so a half-transparent
            // red outline matches an opaque red oldColor; the new pen then takes newColor's alpha.
            if (style.Outline != null &&
                style.Outline.Color.R == oldColor.R &&
                style.Outline.Color.G == oldColor.G &&
                style.Outline.Color.B == oldColor.B)
            {
                // The pen is cloned before its colour is set, so the original style's pen is left
                // as it was; pens that do not match are reused as they are.
                newPen = (Pen)style.Outline.Clone();
                newPen.Color = newColor;
            }
            else
            {
                newPen = style.Outline;
            }

            // Only solid brushes are checked; gradient, hatch and other fills keep their colours.
            if (style.Fill != null &&
                style.Fill is SolidBrush &&
                ((SolidBrush)style.Fill).Color.R == oldColor.R &&
                ((SolidBrush)style.Fill).Color.G == oldColor.G &&
                ((SolidBrush)style.Fill).Color.B == oldColor.B)
            {
                newBrush = (SolidBrush)style.Fill.Clone();
                (newBrush as SolidBrush).Color = newColor;
            }
            else
            {
                newBrush = style.Fill;
            }

            // A new style is built from the possibly replaced pen and brush instead of changing
            // the old style in place.
            return new CyStyle(newPen, newBrush);
        }
        #endregion

    }
}
