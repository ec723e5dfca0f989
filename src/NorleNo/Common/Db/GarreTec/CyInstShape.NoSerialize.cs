/*
 * Holds the instance shape's non-serialized behavior: command wiring, context menus, XML
 * description output, search text and highlighting. The Framework setter and the selection
 * handling register and unregister command handlers keyed on this shape. IsValid decides whether
 * Configure or the custom command may run, based on the editor supporter and the bound CyInst.
 * CommandLinks builds a Configure link plus one link per custom menu item, with each item stored
 * in its link's Tag; CustomInstCmdClicked reads that Tag back and runs the item. Custom items come
 * first from the shared master's declared entries, then from the customizer provider.
 */
#region Includes

using System;
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;

using System.Xml;


using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

using ActiproSoftware.UIStudio.Bar;

using NorleNo.Extensions.Gde;

using NorleNo.Extensions.Common;

using ActiproSoftware.ComponentModel;

using NorleNo.Common.Db.GarreTec.Properties;

using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Db.GarreTec
{
    public partial class CyInstShape // Non-serialized section
    {
        #region Highlight



        public override void Apply(CyShape.CyApplyToDelegate del)
        {
            // The delegate is applied to the composite's shapes first, then passed to the base.
            // GetSearchableText relies on Apply and filters this shape out.
            m_composite.Apply(del);
            base.Apply(del);
        }



        public CyShape GetChildShape(int index)
        {
            return m_composite.GetChildShape(index);
        }

        #endregion

        #region OnEnabledChanged



        protected override void OnEnabledChanged(EventArgs e)
        {
            // Enabled is copied onto the composite before the base handling runs.
            m_composite.Enabled = Enabled;

            base.OnEnabledChanged(e);
        }

        #endregion

        #region WriteDescription












        public void WriteDescription(XmlWriter writer)
        {
            // The delegate writes the element body: the instance attributes, then the location and
            // size of EditBounds.
            CyDescriptionFileWriter.WriteDescription(writer, this, "Instance", delegate
            {
                CySchematic.WriteInstanceAttributes(writer, Instance);
                CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
            });
        }

        #endregion

        #region EditorSupporter



        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;

                // Babysit children to ensure they have the correct editor supporter value.
                foreach (IValleRixShape shape in Shapes)
                {
                    // The new supporter is handed down to every child, and each child must be an
                    // IValleRixShape or the cast in this loop throws.
                    shape.EditorSupporter = m_editorSupporter;
                }
            }
        }

        #endregion

        #region Export






        /// <summary>
        /// Export always returns an empty bag and Import ignores its argument, so this shape keeps
        /// no property-bag state.
        /// </summary>
        public CyPropBag Export()
        {
            // The default behavior will be to ignore the parameters, unless overridden
            return new CyPropBag();
        }

        #endregion

        #region Import






        public void Import(CyPropBag propBag)
        {
            // The default behavior will be to ignore restoring parameters, unless overridden
        }

        #endregion

        #region Framework



        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                // Handlers are dropped from the old framework before the switch, so none stay
                // bound there. Assigning the same framework again also unregisters them until the
                // next selection.
                if (m_framework != null)
                {
                    m_framework.UnregisterAllCommandHandlers(this);
                }

                m_framework = value;
            }
        }

        #endregion

        #region Evaluate



        public void Evaluate(CySsModel model)
        {
            //
            // This method intentionally left empty. No evaluation is done for an instance.
            //
        }

        #endregion

        #region Shape



        public CyShape Shape
        {
            get
            {
                // Returns the instance shape itself, not its composite.
                return this;
            }
        }

        #endregion

        #region IsBasicShape



        public bool IsBasicShape
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region EditorControlsFillStyle



        public bool EditorControlsFillStyle
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region EditorControlsLineStyle



        public bool EditorControlsLineStyle
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region RequiredFormat



        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                // Clipboard operations on this shape use the schematic format.
                return GarreTecClipboardFormats.SCHEMATIC;
            }
        }

        #endregion

        #region Configure Inst

        #region Configure IDs

        /// <summary>
        /// Static IDs shared by every instance shape and registered on selection.
        /// </summary>
        [CyNonSerializable]
        public static readonly CyCommandID ConfigureId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.ConfigureCmdName);

        /// <summary>
        /// A single ID serves every custom menu item. CustomInstCmdClicked tells the items apart by
        /// the clicked link's Tag.
        /// </summary>
        [CyNonSerializable]
        public static readonly CyCommandID CustomInstCmdId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, "Custom Inst Cmd");

        #endregion

        #region ConfigureClicked

        private void ConfigureClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Opens the parameter editor of the bound CyInst.
            EditParams();
        }

        #endregion

        #region CommandLinks

        public BarCommandLink[] CommandLinks
        {
            get
            {
                // The list is rebuilt on every read: the Configure link first, then one link per
                // custom item.
                List<BarCommandLink> links = new List<BarCommandLink>();

                CyButtonCommand configureCmd = CyButtonCommand.Obtain(
                    m_framework, ConfigureId, GarreTecResource.ConfigureCmdText);

                links.Add(configureCmd.CreateCommandLink(true));
                
                // All custom links come from one command with empty text and customization turned
                // off. Each link gets its own text, image and item Tag, and disabled items get
                // DefaultableBoolean.False.
                CyButtonCommand customCmd = CyButtonCommand.Obtain(
                    m_framework, CustomInstCmdId, "");
                customCmd.CanCustomizeCreate = false;
                customCmd.CanCustomizeKeyboardShortcuts = false;

                foreach (CyContextMenuItem_v1 item in GetCustomContextMenuItems())
                {
                    BarCommandLink link = customCmd.CreateCommandLink();
                    link.Text = item.Text;
                    link.Image = item.Image;
                    link.Tag = item;
                    if (!item.Enabled)
                    {
                        link.Enabled = DefaultableBoolean.False;
                    }
                    links.Add(link);
                }

                return links.ToArray();
            }
        }

        #endregion

        #region GetCustomContextMenuItems

        private IEnumerable<CyContextMenuItem_v1> GetCustomContextMenuItems()
        {
            List<CyContextMenuItem_v1> items = new List<CyContextMenuItem_v1>();
            // Without a shared master neither source is consulted and the list stays empty.
            if (Instance.SharedMaster == null)
            {
                return items;
            }

            // Combine custom logic with customizer logic

            // Begin with custom plugin
            CyEditorInstBindContext bindCtx = new CyEditorInstBindContext(Instance.Host);
            CyErr err;

            CySymContextMenuItems contextMenuItems = Instance.SharedMaster.GetCustomContextMenuItems();

            CyPathUtil pathUtil = CyInstCustomizer.CreatePathUtilsForCustomizer(Instance);

            foreach (CySymContextMenuItem entry in contextMenuItems.Items)
            {
                // Only entries visible for this instance are added. Whether an entry is enabled is
                // evaluated separately and stored on the item.
                if (entry.EvaluateIsVisible(Instance, bindCtx))
                {
                    // The base directory comes from the shared master's file. If it can't be
                    // resolved, the entry is skipped entirely.
                    string customizerDir = CyPathUtil.GetDirectoryName(Instance.SharedMaster.FileName, out err);
                    if (err.IsNotOk)
                    {
                        continue;
                    }

                    // Construct image (if specified)
                    Image img = null;
                    if (!string.IsNullOrEmpty(entry.ImagePath))
                    {
                        string imgPath = entry.ImagePath;
                        // The image path is made canonical against that directory. If that fails,
                        // the path is used as written.
                        string imgPathCanon = pathUtil.CreateCanonical(entry.ImagePath, customizerDir, out err);
                        if (err.IsOk)
                        {
                            imgPath = imgPathCanon;
                        }
                        // An image that can't be loaded leaves the item without an icon instead of
                        // failing the whole menu.
                        try
                        {
                            img = Image.FromFile(imgPath);
                        }
                        catch (Exception)
                        {
                            // Ignore
                        }
                    }

                    string openPath = entry.Open;
                    // The open target is canonicalized the same way. The existence check below
                    // decides whether the resolved path or the raw text is kept.
                    string openPathCanon = pathUtil.CreateCanonical(entry.Open, customizerDir, out err);
                    if (err.IsOk)
                    {
                        openPath = openPathCanon;
                    }

                    if (!CyFile.Exists(openPath, out err))
                    {
                        // If openPath doesn't exist, then assume it is some other
                        // string. See WinProcessStart for an example.
                        openPath = entry.Open;
                    }

                    // The item keeps the resolved target and the entry's arguments for use when it
                    // is clicked.
                    items.Add(new CyCtxtMenuItem(entry.MenuText, img, entry.EvaluateIsEnabled(Instance, bindCtx), openPath,
                                                 entry.Arguments));
                }
            }

            // .... and then the customizer API call

            CyInstCustomizerProvider prov;
            // The customizer provider is asked second, so its items follow the declared entries.
            err = Instance.GetCustomizerProvider(bindCtx, out prov);
            if (err.IsOk)
            {
                ICyContextMenuItemProvider_v1 provV1 = prov.GetContextMenuItemProvider_v1();
                if (provV1 != null)
                {
                    try
                    {
                        // A CyInstMgr is created for this call and disposed once the items are
                        // read. Provider items that are null or have empty text are dropped.
                        using (CyInstMgr instMgr = new CyInstMgr(Instance, bindCtx, null))
                        {
                            IEnumerable<CyContextMenuItem_v1> entriesV1 = provV1.GetContextMenuItems(
                                new CyContextMenuItemArgs(instMgr));
                            if (entriesV1 != null)
                            {
                                foreach (CyContextMenuItem_v1 entry in entriesV1)
                                {
                                    if (entry != null
                                        && !string.IsNullOrEmpty(entry.Text))
                                    {
                                        items.Add(entry);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // A throwing customizer is reported through the message manager. The items
                        // gathered before the throw are still returned.
                        string msg = CyInst.GenerateCustomizerExceptionMsg(
                            Instance, x, "ICyContextMenuProvider_v1.GetContextMenuItems", true);
                        err = new CyErr(x, msg);
                        sdb.CustomizerBug(CyApp.CurrentMsgMgr, Instance.ComponentName, "ICyContextMenuProvider_v1.GetContextMenuItems", x.Message);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Menu item for a declared entry. Clicking it starts the stored target with the stored
        /// arguments through the Run service in the click arguments.
        /// </summary>
        private class CyCtxtMenuItem : CyContextMenuItem_v1
        {
            private readonly string m_open;
            private readonly string m_arguments;

            public CyCtxtMenuItem(string text, Image image, bool enabled, string open, string arguments)
                : base(text, image, enabled)
            {
                m_open = open;
                m_arguments = arguments;
            }

            public override CyCustErr OnClicked(ICyContextMenuItemArgs_v1 args)
            {
                return args.Run.ProcessStart(m_open, m_arguments, 0);
            }
        }

        /// <summary>
        /// Reads the four query and run services from the CyInstMgr once, at construction. The
        /// properties below only return the captured values.
        /// </summary>
        private class CyContextMenuItemArgs : ICyContextMenuItemArgs_v1
        {
            private ICyInstQuery_v1 m_instQuery;
            private ICyTerminalQuery_v1 m_termQuery;
            private ICyDeviceQuery_v1 m_devQuery;
            private ICyProcessStart_v1 m_processStart;

            public CyContextMenuItemArgs(CyInstMgr instMgr)
            {
                m_instQuery = instMgr.GetInstQueryV1();
                m_termQuery = instMgr.GetTerminalQueryV1();
                m_devQuery = instMgr.GetDeviceQueryV1();
                m_processStart = instMgr.GetProcessStartV1();
            }

            public ICyInstQuery_v1 InstQueryV1
            {
                get
                {
                    return m_instQuery;
                }
            }



            public ICyTerminalQuery_v1 TermQueryV1
            {
                get
                {
                    return m_termQuery;
                }
            }



            public ICyDeviceQuery_v1 DeviceQueryV1
            {
                get
                {
                    return m_devQuery;
                }
            }



            public ICyProcessStart_v1 Run
            {
                get
                {
                    return m_processStart;
                }
            }
        }

        #endregion

        #region CustomInstCmdClicked

        private void CustomInstCmdClicked(object sender, CyCommandClickedEventArgs arg)
        {
            // Links whose Tag holds no menu item do nothing. Otherwise the item runs against a
            // fresh CyInstMgr that is disposed afterwards.
            CyContextMenuItem_v1 entry = arg.CommandLink.Tag as CyContextMenuItem_v1;
            if (entry != null)
            {
                CyEditorInstBindContext proxyBindCtx = new CyEditorInstBindContext(Instance.Host);

                using (CyInstMgr mgr = new CyInstMgr(Instance, proxyBindCtx, null))
                {
                    try
                    {

                        CyCustErr err = entry.OnClicked(new CyContextMenuItemArgs(mgr));
                        if (err.IsNotOk)
                        {
                            // Notify the user but continue processing
                            sdb.ErrorInContextMenuItem(CyApp.CurrentMsgMgr, entry.Text, err.Message);
                        }
                    }
                    catch (Exception x)
                    {
                        // Exceptions are reported in full, including the stack text, and are not
                        // rethrown.
                        sdb.ErrorInContextMenuItem(CyApp.CurrentMsgMgr, entry.Text, x.ToString());
                    }
                }
            }
        }

        #endregion

        #region EditParams

        public void EditParams()
        {
            m_inst.EditParams();
        }

        #endregion

        #endregion

        #region ICyCommandTarget

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Calls the handler synchronously with the sender and arguments it was given.
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            // Both commands need an editor supporter that accepts this shape and a bound CyInst;
            // Configure also needs CanConfigure. Any other command ID is invalid.
            if (commandId == ConfigureId && 
                m_editorSupporter != null && 
                m_editorSupporter.IsCommandValid(this) &&
                this.Instance != null &&
                this.Instance.CanConfigure)
            {
                return true;
            }

            if (commandId == CustomInstCmdId && 
                m_editorSupporter != null && 
                m_editorSupporter.IsCommandValid(this) &&
                this.Instance != null)
            {
                return true;
            }

            // Fall-through
            return false;
        }

        #endregion

        #region HasHighlight

        public bool HasHighlight
        {
            get
            {
                return m_hasHighlight;
            }
            set
            {
                // Like StateText, the value refreshes bounds only when it actually changes. The
                // red fill itself is drawn in pvt_DrawOverlay.
                bool shouldRefresh = m_hasHighlight != value;

                m_hasHighlight = value;

                if (shouldRefresh)
                {
                    pvt_SetBoundsAndRefresh();
                }
            }
        }

        #endregion

        #region CloneShape



        public CyShape CloneShape()
        {
            // The result is a clone of the composite cast to CyShape, not a new CyInstShape.
            CyShape copyShape = (CyShape)(m_composite.Clone());

            // Do not need to call ApplyTransformFixup here because the clone's composite already has been transformed.
            // Calling ApplyTransformFixup would cause the clone's composite to be transformed incorrectly.
            return copyShape;
        }

        #endregion

        #region IValleRixShape.GetSearchableText

        /// <summary>
        /// Dictionary keys collect unique strings: the instance's user-given name and the
        /// searchable text of each visible IValleRixShape reached by Apply, with duplicates merged.
        /// </summary>
        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // include hidden text is ignored because composite shape handles hiding its child shapes
            Dictionary<string, string> searchableText = new Dictionary<string, string>();

            //Set the highest-level shape's name
            searchableText[Instance.GetUserGivenName()] = null;
            // get the searchable text of visible child shapes
            Apply(subShape =>
            {
                if (subShape != this && subShape.Visible)
                {
                    var gdeShape = subShape as IValleRixShape;
                    if (gdeShape != null)
                    {
                        foreach (string searchText in gdeShape.GetSearchableText(false))
                        {
                            searchableText[searchText] = null;
                        }
                    }
                }
            });

                return searchableText.Keys;
        }

        #endregion

        #region IValleRixShape.GetHumanReadableDocLocName

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // shapeName is ignored. An instance the user named U1 yields "Instance:U1".
            return "Instance:" + Instance.GetUserGivenName();
        }

        #endregion
    }
}
