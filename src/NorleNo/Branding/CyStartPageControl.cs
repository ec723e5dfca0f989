/*
 * Builds a start page with a left-hand column of topic boxes and an embedded web browser on the
 * right. The constructor fills the boxes with nodes whose click callbacks do one of three things:
 * load a local page into the browser through WebpageURL, hand a link to the shell through
 * OpenWebPage, or raise framework commands. Kit entries are rebuilt by UpdateKitsGUI whenever the
 * add-in manager reports a refresh. A kit workspace is copied to a folder the user picks before it
 * is opened. Until OnLoad runs, a requested page is cached rather than navigated to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Framework;

namespace NorleNo.Branding
{
    public class CyStartPageControl : UserControl
    {
        #region constructors
        public CyStartPageControl(WellaTo framework)
        {
            this.InitializeComponent();

            // Keeps the page itself out of the tab order.
            TabStop = false;

            this.m_framework = framework;
            // Command IDs are captured once here so the project-action callbacks further down can
            // raise them without looking them up again.
            this.m_openWrkspcCmd = CyPrjMgr.OpenWkspId;
            this.m_newPrjCmd = CyPrjMgr.NewProjectId;
            this.m_examplePrjCmd = CyPrjMgr.ExampleDesignId;

            this.m_gettingStartedTopicBox.AddNode(Resource1.PrivoNoCreatorStartPageTopicText, null,
                                                  WelcomeToCreatorClicked);
            this.m_gettingStartedTopicBox.AddNode(Resource1.QuickStartGuideText, null, QuickStartGuideClicked);
            m_introToPrivonoNode = this.m_gettingStartedTopicBox.AddNode(Resource1.IntroToPrivonoTopicText, null, IntroToPrivoNoClicked);
            m_introToCreatorNode = this.m_gettingStartedTopicBox.AddNode(Resource1.IntroToCreatorTopicText, null, IntroToCreatorClicked);
            // The label joins the running application's product name and the training text with a
            // single space.
            this.m_gettingStartedTopicBox.AddNode(string.Format("{0} {1}", CyApp.GetCurrentApp().ProductName, Resource1.TrainingText), null, TrainingClicked);
            this.m_gettingStartedTopicBox.AddNode(Resource1.HelpTutorialsText, null, HelpTutorialsClicked);
            this.m_gettingStartedTopicBox.AddNode(Resource1.GettingStartedWithPrivoNo3Text, null, GettingStartedWithPrivoNo3Clicked);
            this.m_gettingStartedTopicBox.AddNode(Resource1.GettingStartedWithPrivoNo5Text, null, GettingStartedWithPrivoNo5Clicked);

            this.m_findExamplePrj = this.m_examplesTopicBox.AddNode(Resource1.ExampleDesignText, null,
                                                                    OpenExamplePrjClicked);
            // The kits node carries the local kits page as its data, with UpdateWebBrowser as its
            // callback, so clicking it shows that page in the embedded browser. Its kit sub-nodes
            // are filled in later by UpdateKitsGUI.
            this.m_kitNode = this.m_examplesTopicBox.AddNode(Resource1.KitsTopicText, m_kitsLink, UpdateWebBrowser,
                                                             this.m_webBrowser);
            // The refresh button calls LoadKits, which empties this node and asks the add-in
            // manager to rescan.
            this.m_examplesTopicBox.AddButton(this.m_kitNode, Resource1.RefreshImage, LoadKits);


            this.m_productInfoTopicsBox.AddNode(Resource1.NewsAndNotesTopicText, null, NewsAndNotesClicked);
            this.m_productInfoTopicsBox.AddNode(Resource1.PrivoNoProgrammerTopicText, null, PrivoNoProgrammerClicked);
            this.m_productInfoTopicsBox.AddNode(Resource1.PrivoNo3TopicText, null, IntroToPrivoNo3Clicked);
            this.m_productInfoTopicsBox.AddNode(Resource1.PrivoNo5TopicText, null, IntroToPrivoNo5Clicked);

            this.m_linksBox.AddNode(Resource1.GaldeniaDeveloperCommunityText, null, GaldeniaDeveloperCommunityClicked);
            this.m_linksBox.AddNode(Resource1.ApplicationNotesTopicText, null, AppNotesClicked);
            this.m_linksBox.AddNode(Resource1.PrivonoDeveloperTopicText, null, PrivonoDeveloperClicked);
            this.m_linksBox.AddNode(Resource1.OrderSamplesText, null, OrderSamplesClicked);
            // The support node has no data and no callback of its own. It only groups the
            // sub-nodes added by AddSupportLinks.
            this.m_supportNode = this.m_linksBox.AddNode(Resource1.SupportText, null, null);

            var mgr = CyAddinManager.GetAppPlugin();
            // The control subscribes to the add-in manager before checking AreAddinsLoaded. If the
            // add-ins are already loaded, the kits are drawn now. Otherwise the first
            // AddinsRefreshed event draws them. Dispose removes this handler.
            mgr.AddinsRefreshed += AddinsRefeshed;

            if (mgr.AreAddinsLoaded)
            {
                UpdateKitsGUI(mgr.Kits);
            }

            this.AddSupportLinks();
        }

        /// <summary>
        /// Adds three support links as children of m_supportNode: knowledge base, create case and
        /// view cases. Each child opens its page in the shell.
        /// </summary>
        private void AddSupportLinks()
        {
            this.m_examplesTopicBox.AddSubNode(this.m_supportNode,
                                               CyDocumentationPlugin.KnowledgebaseText,
                                               null,
                                               KnowledgeBaseClicked);

            this.m_examplesTopicBox.AddSubNode(this.m_supportNode,
                                               CyDocumentationPlugin.CreateCaseText,
                                               null,
                                               CreateCaseClicked);


            this.m_examplesTopicBox.AddSubNode(this.m_supportNode,
                                               CyDocumentationPlugin.ViewCasesText,
                                               null,
                                               ViewCasesClicked);
        }

        /// <summary>
        /// Handles AddinsRefreshed. When the event is raised off the UI thread, it queues
        /// _addinsRefreshed on the application's UI thread with BeginInvoke, because tree nodes
        /// must only be touched on that thread.
        /// </summary>
        private void AddinsRefeshed(object sender, EventArgs e)
        {
            var app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new MethodInvoker(_addinsRefreshed));
            }
        }


        /// <summary>
        /// Reads the current kit list from the add-in manager and rebuilds the kits sub-tree on the
        /// UI thread.
        /// </summary>
        private void _addinsRefreshed()
        {
            var mgr = CyAddinManager.GetAppPlugin();
            UpdateKitsGUI(mgr.Kits);
        }


        /// <summary>
        /// Puts the kits node into a searching state: its sub-nodes are cleared, its refresh button
        /// is hidden and its label is changed. It then asks the add-in manager to rescan.
        /// UpdateKitsGUI later sets the label and shows the button again, once the refresh comes
        /// back through AddinsRefeshed.
        /// </summary>
        private void LoadKits()
        {
            var mgr = CyAddinManager.GetAppPlugin();
            this.m_examplesTopicBox.ClearSubNodes(this.m_kitNode);
            this.m_examplesTopicBox.HideButton(this.m_kitNode);
            this.m_kitNode.Text = Resource1.SearchingForKitsText;
            mgr.RefreshAddins();
        }
        #endregion


        #region callbacks
        /// <summary>
        /// Rebuilds the kit sub-nodes inside a Begin/EndNodeUpdate bracket. Only kits flagged
        /// DisplayOnStartPage are counted and shown. Example: three kits with one hidden give count
        /// 2, so the node gets the normal kits label. With zero shown it gets the no-kits label.
        /// </summary>
        private void UpdateKitsGUI(IEnumerable<CyKitInfo> kits)
        {
            this.m_examplesTopicBox.BeginNodeUpdate();
            this.m_examplesTopicBox.ClearSubNodes(this.m_kitNode);

            int count = 0;
            foreach (var kit in kits)
            {
                if (kit.DisplayOnStartPage)
                {
                    ++count;
                    TreeNode subNode;
                    // A valid kit's node opens its documentation file in the browser. An
                    // incompatible kit gets a tooltip built from the application name and the
                    // kit's product version instead of a callback.
                    if (kit.Valid)
                    {
                        subNode = this.m_examplesTopicBox.AddSubNode(this.m_kitNode, kit.DisplayName, kit.DocFilePath,
                                                         UpdateWebBrowser);
                    }
                    else
                    {
                        subNode = this.m_examplesTopicBox.AddSubNode(this.m_kitNode, kit.DisplayName,
                                                         string.Format(Resource1.IncompatableKitToolTipFormatString,
                                                                       Application.ProductName,
                                                                       kit.ProductVersionString), true);
                    }

                    // Every workspace of a shown kit becomes a child node, whether or not the kit
                    // is valid. Clicking the child starts the clone-and-open flow with the
                    // workspace path as its data.
                    foreach (string workspace in kit.Workspaces)
                    {
                        CyErr err;
                        this.m_examplesTopicBox.AddSubNode(subNode, Path.GetFileName(workspace),
                            workspace, CloneAndOpenPrj, workspace, CyPrjMgr.GetWkspPrjImage(workspace, out err));
                    }
                }
            }

            if (count == 0)
            {
                this.m_kitNode.Text = Resource1.NoKitsTopicText;
            }
            else
            {
                this.m_kitNode.Text = Resource1.KitsTopicText;
            }

            // Clearing the sub-nodes can drop the highlighted node, so the node matching the
            // current page is highlighted again.
            this.m_examplesTopicBox.HighlightNodeWithData(WebpageURL);


            this.m_examplesTopicBox.ShowButton(this.m_kitNode);
            this.m_examplesTopicBox.EndNodeUpdate();
        }

        /// <summary>
        /// Node data for browser callbacks must be a string holding a path or URL. Any other type
        /// makes the cast throw.
        /// </summary>
        private void UpdateWebBrowser(object data)
        {
            string dataString = (string)data;
            this.WebpageURL = dataString;
        }

        #region open project
        /// <summary>
        /// Opens the project whose path arrives in the command's Tag. If the file is missing, a
        /// kit-project-not-found message is shown instead.
        /// </summary>
        internal void OpenPrjClicked(CyCommandClickedEventArgs e)
        {
            string prjFile = (string)e.Command.Tag;

            CyErr err;
            if (CyFile.Exists(prjFile, out err))
            {
                var mgr = CyPrjMgr.GetAppPlugin();
                mgr.OpenItem(prjFile);
            }
            else
            {
                BrandingMessages.KitPrjNotFound(CyApp.CurrentMsgMgr, prjFile);
            }
        }

        /// <summary>
        /// Puts the path in the open-project command's Tag and raises the command through the
        /// framework, rather than opening the project directly.
        /// </summary>
        private void OpenPrj(object data)
        {
            BarCommand cmd = this.m_framework.GetCommand(CyStartPagePlugin.OpenPrjId);
            cmd.Tag = data;
            this.m_framework.RaiseCommand(cmd);
        }

        /// <summary>
        /// Copies a kit workspace's whole folder under a folder the user picks, then opens the
        /// copy. Example: for a kit project at K\Demo\Demo.prj and the chosen folder D:\Work, the
        /// folder K\Demo is copied to D:\Work\Demo and D:\Work\Demo\Demo.prj is opened.
        /// </summary>
        internal void CloneAndOpenPrjClicked(CyCommandClickedEventArgs e)
        {
            string prjFile = (string)e.Command.Tag;

            CyErr err;
            if (!CyFile.Exists(prjFile, out err))
            {
                BrandingMessages.KitPrjNotFound(CyApp.CurrentMsgMgr, prjFile);
                return;
            }

            string name = Path.GetFileName(prjFile);

            var dlg = new FolderBrowserDialog();
            dlg.Description = string.Format(Resource1.CloneKitFormatString, name);
            // The folder dialog starts at the new-project default location. A confirmed choice is
            // saved back as the new default.
            dlg.SelectedPath = CyApp.AquireSettings<CyNewProjectDialogSettings>().DefaultLocation;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                CyApp.AquireSettings<CyNewProjectDialogSettings>().DefaultLocation = dlg.SelectedPath;
                string srcFolder = Path.GetDirectoryName(prjFile);
                string srcFolderName = Path.GetFileName(srcFolder);
                string dir = Path.Combine(dlg.SelectedPath, srcFolderName);

                // An existing target folder is only written over after the user agrees. Answering
                // No ends the flow without copying anything.
                if (Directory.Exists(dir))
                {
                    if (BrandingMessages.OverWriteKitFiles(CyApp.CurrentMsgMgr, dir) == CyStsMsgDisp.CyDialogResult.NO)
                    {
                        return;
                    }
                }

                err = CyDirectory.Copy(srcFolder, dir, true);
                if (err.IsOk)
                {
                    string newPrj = Path.Combine(dir, name);
                    // The open command is fetched here only so its Tag can carry the new path into
                    // OpenPrjClicked.
                    BarCommand cmd = this.m_framework.GetCommand(CyStartPagePlugin.OpenPrjId);
                    cmd.Tag = newPrj;

                    // it is ok to raise the command directly since the opened items
                    // are in separate directories for each kit.
                    this.OpenPrjClicked(new CyCommandClickedEventArgs(cmd, null, null, CyStartPagePlugin.OpenPrjId));
                }
                else
                {
                    BrandingMessages.CannotCopyPrj(CyApp.CurrentMsgMgr, srcFolder, dir, err.Message);
                }
            }
        }

        /// <summary>
        /// Clicking a kit workspace node lands here. The workspace path travels in the command's
        /// Tag to CloneAndOpenPrjClicked.
        /// </summary>
        private void CloneAndOpenPrj(object data)
        {
            BarCommand cmd = this.m_framework.GetCommand(CyStartPagePlugin.CloneAndOpenPrjId);
            cmd.Tag = data;
            this.m_framework.RaiseCommand(cmd);
        }
        #endregion

        #region documentation browser

        private void TrainingClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.TrainingLink);
        }

        private void GettingStartedWithPrivoNo3Clicked(object data)
        {
            OpenWebPage("http://www.vendor.example/go/PrivoNo3GettingStarted");
        }

        private void GettingStartedWithPrivoNo5Clicked(object data)
        {
            OpenWebPage("http://www.vendor.example/go/PrivoNo5GettingStarted");
        }

        private void HelpTutorialsClicked(object data)
        {
            Help.ShowHelp(null, CyDocumentationPlugin.GetAppPlugin().HelpFilePath, @"getting_started/Design_Tutorials.htm");
        }

        private void QuickStartGuideClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.QuickStartGuidePath);
        }

        private void NewsAndNotesClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.NewsAndNotesLink);
        }

        private void KitsAndSolutionsClicked(object data)
        {
            OpenWebPage(m_kitsLink);
        }

        /// <summary>
        /// Resets the embedded browser to the configured default page rather than opening a browser
        /// outside the application.
        /// </summary>
        private void WelcomeToCreatorClicked(object data)
        {
            this.WebpageURL = this.DefaultWebpageURL;
        }

        private void PrivoNoProgrammerClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.PrivoNoProgrammerLink);
        }

        private void IntroToPrivoNo3Clicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.IntroToPrivoNo3Link);
        }

        private void IntroToPrivoNo5Clicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.IntroToPrivoNo5LPLink);
        }

        private void GaldeniaDeveloperCommunityClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.CommunityLink);
        }

        private void OrderSamplesClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.OrderLink);
        }

        private void AppNotesClicked(object data)
        {
            OpenWebPage("http://www.vendor.example/go/header/applicationnotes3");
        }
        private void MyPrivoNoClicked(object data)
        {
            OpenWebPage("http://www.vendor.example/go/header/myaccount");
        }

        private void PrivonoDeveloperClicked(object data)
        {
            OpenWebPage("http://www.devforum.example/s/creatorvisitor");
        }

        private void KnowledgeBaseClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.KnowledgebaseURL);
        }

        private void CreateCaseClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.CreateCaseURL);
        }

        private void ViewCasesClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.ViewCasesURL);
        }

        private void IntroToPrivoNoClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.IntroToPrivoNoLink);
        }

        private void IntroToCreatorClicked(object data)
        {
            OpenWebPage(CyDocumentationPlugin.IntroToCreatorLink);
        }

        /// <summary>
        /// Hands the link or file path to the shell through Process.Start. Any exception is caught
        /// and shown as a cannot-open-webpage message naming the page, so a failed launch never
        /// leaves this callback.
        /// </summary>
        private void OpenWebPage(string webpage)
        {
            try
            {
                Process.Start(webpage);
            }
            catch (Exception ex)
            {
                BrandingMessages.CannotOpenWebpage(CyApp.CurrentMsgMgr, webpage, ex.Message);            
            }
        }
        #endregion documentation browser

        #region recent projects
        /// <summary>
        /// Recent-project nodes carry their file path as data. The project manager opens the file
        /// through its recent-project command.
        /// </summary>
        private void RecentPrjClicked(object data)
        {
            var mgr = CyPrjMgr.GetAppPlugin();
            string prjFile = (string)data;
            mgr.RaiseRecentPrjCmd(prjFile);
        }

        /// <summary>
        /// Rebuilds the recent list with at most min(recentPrjs.Count, numRecentPrjs) entries.
        /// Example: eight recent files with a limit of five give five nodes, then a blank
        /// separator, then the create and open actions. With no recent files the separator is left
        /// out.
        /// </summary>
        internal void UpdateRecentPrjsList(int numRecentPrjs, CyRecentlyUsedList recentPrjs)
        {
            m_recentProjectsBox.BeginNodeUpdate();
            m_recentProjectsBox.ClearNodes();

            int count = 0;
            for (int i = 0; i < recentPrjs.Count && i < numRecentPrjs; ++i)
            {
                string file = recentPrjs[i];
                CyErr err;
                var img = CyPrjMgr.GetWkspPrjImage(file, out err);
                // Each ampersand is doubled, the Windows Forms escape for a literal ampersand, so
                // a file named A&B shows as written. The full path stays as the node's data.
                m_recentProjectsBox.AddNode(Path.GetFileName(file).Replace("&", "&&"), file, this.RecentPrjClicked, file, img);
                ++count;
            }

            if (count > 0)
            {
                m_recentProjectsBox.AddNode(string.Empty, null, null);
            }

            m_recentProjectsBox.AddNode(Resource1.CreatNewPrjText, null, this.CreateNewPrjClicked);
            m_recentProjectsBox.AddNode(Resource1.OpenExistingPrjText, null, this.OpenExistingPrjClicked);

            m_recentProjectsBox.EndNodeUpdate();
        }

        private void CreateNewPrjClicked(object data)
        {
            this.m_framework.RaiseCommand(this.m_newPrjCmd);
        }

        private void OpenExistingPrjClicked(object data)
        {
            this.m_framework.RaiseCommand(this.m_openWrkspcCmd);
        }
        
        private void OpenExamplePrjClicked(object data)
        {
            this.m_framework.RaiseCommand(this.m_examplePrjCmd);
        }       
        #endregion recent projects
        #endregion callbacks

        #region overriden controls

        /// <summary>
        /// m_loaded is set before base.OnLoad, so Load handlers that set WebpageURL navigate at
        /// once. A page requested before loading is applied here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.m_loaded = true;
            if (this.m_cachedWebpageURL != null)
            {
                this.m_webBrowser.Url = new Uri(this.m_cachedWebpageURL);
            }

            base.OnLoad(e);
        }
        #endregion

        #region public properties
        public string DefaultStaticWebpageURL
        {
            get { return m_NorleNoLink; }
        }

        public string DefaultAutoWebpageURL
        {
            get { return m_welcomeToCreatorLink; }
        }

        /// <summary>
        /// The page that the welcome topic resets the browser to. It starts as the installed start
        /// page and can be changed by callers.
        /// </summary>
        public string DefaultWebpageURL
        {
            get { return this.m_defaultStartPageValue; }
            set { this.m_defaultStartPageValue = value; }
        }
        
        /// <summary>
        /// Setting navigates only after OnLoad; before that the value is cached. Once loaded, the
        /// value must parse as an absolute Uri. The matching node is highlighted in the
        /// product-info box, or failing that in the examples box, and the other box's highlight is
        /// cleared. A value found in neither box leaves the highlights as they were.
        /// </summary>
        public string WebpageURL
        {
            get { return m_webpageValue; }
            set
            {
                m_webpageValue = value;

                if (!this.m_loaded)
                {
                    this.m_cachedWebpageURL = value;
                }
                else
                {
                    this.m_webBrowser.Url = new Uri(value);
                }

                if (this.m_productInfoTopicsBox.ContainsNodeWithData(value))
                {
                    this.m_productInfoTopicsBox.HighlightNodeWithData(value);
                    this.m_examplesTopicBox.HighlightNodeWithData(string.Empty);
                }
                else if (this.m_examplesTopicBox.ContainsNodeWithData(value))
                {
                    this.m_examplesTopicBox.HighlightNodeWithData(value);
                    this.m_productInfoTopicsBox.HighlightNodeWithData(string.Empty);
                }
            }
        }

        /// <summary>
        /// Exposes the width of the navigation column, which the designer sets to 260.
        /// </summary>
        public int SplitterDistance
        {
            get { return this.splitContainer1.SplitterDistance; }
            set { this.splitContainer1.SplitterDistance = value; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Only the product-info and examples boxes are searched. Pages linked from the other boxes
        /// report false.
        /// </summary>
        internal bool ContainsNodeWithData(string data)
        {
            return this.m_productInfoTopicsBox.ContainsNodeWithData(data) 
                || this.m_examplesTopicBox.ContainsNodeWithData(data);
        }
        #endregion

        /// <summary>
        /// Pop-up windows for links ending in .pdf, checked case-insensitively, are cancelled and
        /// the file is handed to the shell. If Process.Start throws, the file is offered to OpenAs
        /// instead. All other links keep the browser's default new-window behaviour.
        /// </summary>
        private void webBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            string url = this.m_webBrowser.Document.ActiveElement.GetAttribute("href");

            if (url.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase))
            {
                e.Cancel = true;
                try
                {
                    Process.Start(url);
                }
                catch (Exception)
                {
                    CyWinShell.OpenAs(url);
                }
            }
        }

        #region private members

        /// <summary>
        /// The static link fields below build on this one, so it must stay first. Static
        /// initializers run in textual order, and a field placed above it would see it as null.
        /// </summary>
        private static readonly string m_installDir = CyApp.GetCurrentApp().InstallLocation;
        private static readonly string m_NorleNoLink = Path.Combine(m_installDir, Path.Combine("documentation", Path.Combine("internal", "privono_creator.html")));
        /// <summary>
        /// An instance field may read the static below it, because static initializers have
        /// finished before any instance is built.
        /// </summary>
        private string m_defaultStartPageValue = m_welcomeToCreatorLink;
        private static readonly string m_welcomeToCreatorLink = Path.Combine(m_installDir, Path.Combine("documentation", Path.Combine("internal", "creator_start_page.html")));
        private static readonly string m_newsAndNotesLink = Path.Combine(m_installDir, Path.Combine("documentation", Path.Combine("internal", "intro_privono.html")));
        private static readonly string m_kitsLink = Path.Combine(m_installDir, Path.Combine("documentation", Path.Combine("internal", "kits.html")));
        /// <summary>
        /// Set by OnLoad. While it is false, WebpageURL writes to m_cachedWebpageURL instead of the
        /// browser.
        /// </summary>
        private bool m_loaded;
        private string m_cachedWebpageURL;
        private readonly WellaTo m_framework;

        private readonly CyCommandID m_openWrkspcCmd;
        private readonly CyCommandID m_newPrjCmd;
        private readonly CyCommandID m_examplePrjCmd;

        private TreeNode m_introToPrivonoNode;
        private TreeNode m_introToCreatorNode;
        private TreeNode m_findExamplePrj;
        private TreeNode m_kitNode;
        private TreeNode m_supportNode;

        /// <summary>
        /// The last page requested through WebpageURL, whether it was navigated to or only cached.
        /// </summary>
        private string m_webpageValue;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.WebBrowser m_webBrowser;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private CyNavigationPanel cyNavigationPanel1;
        private CyTopicBox m_productInfoTopicsBox;
        private CyTopicBox m_recentProjectsBox;
        private CyTopicBox m_linksBox;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private CyTopicBox m_examplesTopicBox;
        private CyTopicBox m_gettingStartedTopicBox;
        #endregion

        /// <summary>
        /// The add-in manager's event holds a delegate to this control. Removing it stops refreshes
        /// from reaching a disposed control and lets the control be collected.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CyAddinManager.GetAppPlugin().AddinsRefreshed -= AddinsRefeshed;
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a banner panel docked at the top, and a split container below it
        /// holding the topic boxes on the left and the browser on the right. The browser's
        /// NewWindow handler is also attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_webBrowser = new System.Windows.Forms.WebBrowser();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.cyNavigationPanel1 = new NorleNo.Branding.CyNavigationPanel();
            this.m_linksBox = new NorleNo.Branding.CyTopicBox();
            this.m_productInfoTopicsBox = new NorleNo.Branding.CyTopicBox();
            this.m_examplesTopicBox = new NorleNo.Branding.CyTopicBox();
            this.m_gettingStartedTopicBox = new NorleNo.Branding.CyTopicBox();
            this.m_recentProjectsBox = new NorleNo.Branding.CyTopicBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.cyNavigationPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_webBrowser
            // 
            this.m_webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_webBrowser.Location = new System.Drawing.Point(0, 0);
            this.m_webBrowser.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.m_webBrowser.MinimumSize = new System.Drawing.Size(27, 25);
            this.m_webBrowser.Name = "m_webBrowser";
            this.m_webBrowser.ScriptErrorsSuppressed = true;
            this.m_webBrowser.ScrollBarsEnabled = false;
            this.m_webBrowser.Size = new System.Drawing.Size(791, 515);
            this.m_webBrowser.TabIndex = 20;
            this.m_webBrowser.Url = new System.Uri("", System.UriKind.Relative);
            this.m_webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser1_NewWindow);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 82);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.cyNavigationPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_webBrowser);
            this.splitContainer1.Size = new System.Drawing.Size(1057, 517);
            this.splitContainer1.SplitterDistance = 260;
            this.splitContainer1.TabIndex = 22;
            this.splitContainer1.TabStop = false;
            // 
            // cyNavigationPanel1
            // 
            this.cyNavigationPanel1.AutoScroll = true;
            this.cyNavigationPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.cyNavigationPanel1.Controls.Add(this.m_linksBox);
            this.cyNavigationPanel1.Controls.Add(this.m_productInfoTopicsBox);
            this.cyNavigationPanel1.Controls.Add(this.m_examplesTopicBox);
            this.cyNavigationPanel1.Controls.Add(this.m_gettingStartedTopicBox);
            this.cyNavigationPanel1.Controls.Add(this.m_recentProjectsBox);
            this.cyNavigationPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cyNavigationPanel1.Location = new System.Drawing.Point(0, 0);
            this.cyNavigationPanel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cyNavigationPanel1.Name = "cyNavigationPanel1";
            this.cyNavigationPanel1.Padding = new System.Windows.Forms.Padding(12);
            this.cyNavigationPanel1.Size = new System.Drawing.Size(258, 515);
            this.cyNavigationPanel1.TabIndex = 0;
            // 
            // m_linksBox
            // 
            this.m_linksBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_linksBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_linksBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_linksBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(50)))), ((int)(((byte)(90)))));
            this.m_linksBox.Location = new System.Drawing.Point(12, 268);
            this.m_linksBox.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.m_linksBox.MinimumSize = new System.Drawing.Size(0, 64);
            this.m_linksBox.Name = "m_linksBox";
            this.m_linksBox.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.m_linksBox.Size = new System.Drawing.Size(234, 64);
            this.m_linksBox.TabIndex = 33;
            this.m_linksBox.TabStop = false;
            this.m_linksBox.TitleText = "Resources";
            // 
            // m_productInfoTopicsBox
            // 
            this.m_productInfoTopicsBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_productInfoTopicsBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_productInfoTopicsBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_productInfoTopicsBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(50)))), ((int)(((byte)(90)))));
            this.m_productInfoTopicsBox.Location = new System.Drawing.Point(12, 204);
            this.m_productInfoTopicsBox.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.m_productInfoTopicsBox.MinimumSize = new System.Drawing.Size(0, 64);
            this.m_productInfoTopicsBox.Name = "m_productInfoTopicsBox";
            this.m_productInfoTopicsBox.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.m_productInfoTopicsBox.Size = new System.Drawing.Size(234, 64);
            this.m_productInfoTopicsBox.TabIndex = 32;
            this.m_productInfoTopicsBox.TabStop = false;
            this.m_productInfoTopicsBox.TitleText = "Product Information";
            // 
            // m_examplesTopicBox
            // 
            this.m_examplesTopicBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_examplesTopicBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_examplesTopicBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(50)))), ((int)(((byte)(90)))));
            this.m_examplesTopicBox.Location = new System.Drawing.Point(12, 140);
            this.m_examplesTopicBox.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.m_examplesTopicBox.MinimumSize = new System.Drawing.Size(0, 64);
            this.m_examplesTopicBox.Name = "m_examplesTopicBox";
            this.m_examplesTopicBox.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.m_examplesTopicBox.Size = new System.Drawing.Size(234, 64);
            this.m_examplesTopicBox.TabIndex = 35;
            this.m_examplesTopicBox.TabStop = false;
            this.m_examplesTopicBox.TitleText = "Examples and Kits";
            // 
            // m_gettingStartedTopicBox
            // 
            this.m_gettingStartedTopicBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_gettingStartedTopicBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_gettingStartedTopicBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(50)))), ((int)(((byte)(90)))));
            this.m_gettingStartedTopicBox.Location = new System.Drawing.Point(12, 76);
            this.m_gettingStartedTopicBox.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.m_gettingStartedTopicBox.MinimumSize = new System.Drawing.Size(0, 64);
            this.m_gettingStartedTopicBox.Name = "m_gettingStartedTopicBox";
            this.m_gettingStartedTopicBox.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.m_gettingStartedTopicBox.Size = new System.Drawing.Size(234, 64);
            this.m_gettingStartedTopicBox.TabIndex = 36;
            this.m_gettingStartedTopicBox.TabStop = false;
            this.m_gettingStartedTopicBox.TitleText = "Getting Started";
            // 
            // m_recentProjectsBox
            // 
            this.m_recentProjectsBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_recentProjectsBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_recentProjectsBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.m_recentProjectsBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(50)))), ((int)(((byte)(90)))));
            this.m_recentProjectsBox.Location = new System.Drawing.Point(12, 12);
            this.m_recentProjectsBox.Margin = new System.Windows.Forms.Padding(0, 17, 0, 0);
            this.m_recentProjectsBox.MinimumSize = new System.Drawing.Size(0, 64);
            this.m_recentProjectsBox.Name = "m_recentProjectsBox";
            this.m_recentProjectsBox.Padding = new System.Windows.Forms.Padding(0, 23, 0, 0);
            this.m_recentProjectsBox.Size = new System.Drawing.Size(234, 64);
            this.m_recentProjectsBox.TabIndex = 34;
            this.m_recentProjectsBox.TabStop = false;
            this.m_recentProjectsBox.TitleText = "Recent Projects";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::NorleNo.Branding.Resource1.Galdenia_Logo;
            this.pictureBox1.Location = new System.Drawing.Point(836, 14);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 60);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 23;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.Color.White;
            this.pictureBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox3.Image = global::NorleNo.Branding.Resource1.NorleNo_Banner;
            this.pictureBox3.Location = new System.Drawing.Point(0, 0);
            this.pictureBox3.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(1057, 82);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.pictureBox3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.MinimumSize = new System.Drawing.Size(833, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1057, 82);
            this.panel1.TabIndex = 24;
            // 
            // CyStartPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyStartPageControl";
            this.Size = new System.Drawing.Size(1057, 599);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.cyNavigationPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
