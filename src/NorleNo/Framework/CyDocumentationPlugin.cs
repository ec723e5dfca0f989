/*
 * Builds the application's Help menu and opens the documents, web pages and dialogs its items
 * point to. The constructor only records plugin metadata. Init does all the setup: it creates one
 * command per item, groups the links into nested popups, asks the framework to merge the resulting
 * menu bar, and then binds each command ID to a click handler on this object. Some guides get a
 * menu item and a handler only if their file exists on disk when Init runs. The framework then
 * calls IsValid to decide which commands count as enabled. It calls Execute to run a handler,
 * which either opens a local file through the document manager, opens a URL in the default
 * browser, shows a help topic or launches an executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;
using LanmeFen;


namespace NorleNo.Framework
{
	/// <summary>
	/// A single instance serves as plugin, documentation provider and command target, so the
	/// framework routes all of these menu commands back to this object.
	/// </summary>
	public class CyDocumentationPlugin : ICyPlugin, ICyDocumentationPlugin, ICyCommandTarget
	{
		#region Constructor

		/// <summary>
		/// Only builds the plugin descriptor. No framework is available yet, so all menu work waits
		/// for Init.
		/// </summary>
		public CyDocumentationPlugin()
		{
			// GetType() returns the runtime type, so a subclass reports the version of its own
			// assembly rather than this one.
			m_info = new CyPluginInfo(GetType(), m_guid,
				CyPluginInfo.GetAssemblyVersion(System.Reflection.Assembly.GetAssembly(GetType())),
				m_name, "Example Corporation",
				"Adds the topics available in the documentation.");
		}

		#endregion


		#region ICyPlugin Members

		public CyPluginInfo PluginInfo
		{
			get { return m_info; }
		}

		/// <summary>
		/// Every handler registered here uses m_framework, so Init must run with a non-null
		/// framework before any Help command is clicked. Links are created first, then grouped into
		/// popups, merged once through RequestMenuMerge, and only then are the handlers registered.
		/// </summary>
		public void Init(WellaTo framework)
		{
			// A null framework leaves the plugin with no menu, no handlers and m_framework unset.
			if (framework != null)
			{
				m_framework = framework;

				// This key ties the image strip added next to the commands that pass it to
				// CyButtonCommand.Obtain, such as the topics command.
				CyUniqueID uniqueId = new CyUniqueID(m_name, m_guid, "Help Commands");

				// m_topicsImageIndex (1) selects an image from this strip for the Help Topics
				// command.
				m_framework.ImageStrips.Add(uniqueId, Resource1.DocumentImages);

				// The framework owns the top-level Help popup command, and only the links beneath
				// it are built here. The direct cast throws InvalidCastException if the framework
				// returns anything other than a CyPopupButtonCommand, as do the same casts for the
				// other framework IDs below.
				CyPopupButtonCommand helpCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.HelpId);
				// Each command gets CanCustomizeCreate = false so that users cannot create their
				// own copies of these items through customization. The topics command additionally
				// blocks keyboard-shortcut customization.
				helpCmd.CanCustomizeCreate = false;
				BarPopupButtonLink helpLink = new BarPopupButtonLink(helpCmd);

				CyButtonCommand helpTopicsCmd = CyButtonCommand.Obtain(framework, m_topicsID,
					Resource1.TopicsCmdText, m_topicsImageIndex, uniqueId);
				helpTopicsCmd.CanCustomizeCreate = false;
				helpTopicsCmd.CanCustomizeKeyboardShortcuts = false;

				// The Japanese submenu starts a new group and, through InsertBefore, goes in ahead
				// of its merge target. It holds only the Japanese datasheet command.
				CyPopupButtonCommand cdsDocsCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.JapaneseLanguageId);
				cdsDocsCmd.CanCustomizeCreate = false;
				BarPopupButtonLink JCdsDocsLink = new BarPopupButtonLink(cdsDocsCmd);
				JCdsDocsLink.MergeAction = BarMergeAction.InsertBefore;
				JCdsDocsLink.BeginAGroup = true;

				CyButtonCommand cdsJapaneseDocsCmd = CyButtonCommand.Obtain(framework,
					m_jcdsID, Resource1.JapaneseLanguageComponentDatasheetsCmdText);
				cdsJapaneseDocsCmd.CanCustomizeCreate = false;

				JCdsDocsLink.CommandLinks.Add(cdsJapaneseDocsCmd.CreateCommandLink());

				// The Chinese submenu does not begin a new group. It holds both the Chinese
				// datasheet command and the Chinese user guide command.
				CyPopupButtonCommand cdsZhDocsCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.ChineseLanguageId);
				cdsZhDocsCmd.CanCustomizeCreate = false;
				BarPopupButtonLink CCdsDocsLink = new BarPopupButtonLink(cdsZhDocsCmd);
				CCdsDocsLink.MergeAction = BarMergeAction.InsertBefore;

				CyButtonCommand cdsChineseDocsCmd = CyButtonCommand.Obtain(framework,
					m_ccdsID, Resource1.ChineseLanguageComponentDatasheetsCmdText);
				cdsChineseDocsCmd.CanCustomizeCreate = false;
				CCdsDocsLink.CommandLinks.Add(cdsChineseDocsCmd.CreateCommandLink());
				CyButtonCommand userGuideZHCmd = CyButtonCommand.Obtain(framework,
					m_userGuideZHID, Resource1.UserGuideZHCmdText);
				userGuideZHCmd.CanCustomizeCreate = false;
				CCdsDocsLink.CommandLinks.Add(userGuideZHCmd.CreateCommandLink());

				CyButtonCommand updateMgrCmd = CyButtonCommand.Obtain(framework,
					m_updateMgrID, Resource1.UpdateManagerText);
				updateMgrCmd.CanCustomizeCreate = false;

				// The caption is built at runtime as "<product name> <training text>". For a
				// product named P whose resource text is T, the caption reads "P T".
				CyButtonCommand trainingCmd = CyButtonCommand.Obtain(framework,
					m_trainingID, string.Format("{0} {1}", CyApp.GetCurrentApp().ProductName, Resource1.TrainingText));
				trainingCmd.CanCustomizeCreate = false;

				CyButtonCommand communityCmd = CyButtonCommand.Obtain(framework,
					m_communityID, Resource1.CommunityText);
				communityCmd.CanCustomizeCreate = false;

				// MergeCommandLinks merges this popup's children into the framework's existing
				// Documentation popup instead of inserting a second one.
				CyPopupButtonCommand docsCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.DocumentationsId);
				docsCmd.CanCustomizeCreate = false;
				BarPopupButtonLink docsLink = new BarPopupButtonLink(docsCmd);
				docsLink.MergeAction = BarMergeAction.MergeCommandLinks;

				CyButtonCommand releaseNoteCmd = CyButtonCommand.Obtain(framework,
					m_releaseNoteID, Resource1.ReleaseNotesCmdText);
				releaseNoteCmd.CanCustomizeCreate = false;

				CyButtonCommand userGuideCmd = CyButtonCommand.Obtain(framework,
					m_userGuideID, Resource1.CreatorUGCmdText);
				userGuideCmd.CanCustomizeCreate = false;

				CyButtonCommand trmDataCmd = CyButtonCommand.Obtain(framework,
					m_trmDataID, Resource1.TrmDataCmdText);
				trmDataCmd.CanCustomizeCreate = false;

				CyButtonCommand knownProblemSolutionCmd = CyButtonCommand.Obtain(framework,
					m_knownProblemSolutionID, Resource1.KpsCmdText);
				knownProblemSolutionCmd.CanCustomizeCreate = false;

				CyButtonCommand quickStartGuideCmd = CyButtonCommand.Obtain(framework,
					m_quickStartGuideID, Resource1.QuickStartGuideCmdText);
				quickStartGuideCmd.CanCustomizeCreate = false;

				CyButtonCommand shortCutsCmd = CyButtonCommand.Obtain(framework,
					m_shortcutsID, Resource1.ShortCutsCmdText);
				shortCutsCmd.CanCustomizeCreate = false;

				CyButtonCommand cdsCmd = CyButtonCommand.Obtain(framework,
					m_dataSheetID, Resource1.DatasheetCmdText);
				cdsCmd.CanCustomizeCreate = false;

				CyButtonCommand cagCmd = CyButtonCommand.Obtain(framework,
					m_cagID, Resource1.CagCmdText);
				cagCmd.CanCustomizeCreate = false;

				CyButtonCommand pdlCmd = CyButtonCommand.Obtain(framework,
					m_pdlID, Resource1.PdlCmdText);
				pdlCmd.CanCustomizeCreate = false;

				CyButtonCommand dpConfigCmd = CyButtonCommand.Obtain(framework,
					m_DPConfigID, Resource1.DPConfigCmdText);
				dpConfigCmd.CanCustomizeCreate = false;

				CyButtonCommand udbugCmd = CyButtonCommand.Obtain(framework,
					m_udbugID, Resource1.UdbugCmdText);
				udbugCmd.CanCustomizeCreate = false;

				CyButtonCommand cargCmd = CyButtonCommand.Obtain(framework,
					m_cargID, Resource1.CargCmdText);
				cargCmd.CanCustomizeCreate = false;

				CyButtonCommand wvrgCmd = CyButtonCommand.Obtain(framework,
					m_wvrgID, Resource1.WvrgCmdText);
				wvrgCmd.CanCustomizeCreate = false;

				CyButtonCommand targCmd = CyButtonCommand.Obtain(framework,
					m_targID, Resource1.TargCmdText);
				targCmd.CanCustomizeCreate = false;

				// This GNU documentation popup is filled further down, and only with the PDFs
				// found on disk.
				CyPopupButtonCommand gdeDocCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.GccDocumentationId);
				gdeDocCmd.CanCustomizeCreate = false;
				BarPopupButtonLink gdeDocCmdLink = new BarPopupButtonLink(gdeDocCmd);
				gdeDocCmdLink.MergeAction = BarMergeAction.InsertBefore;
				gdeDocCmdLink.BeginAGroup = true;

				CyButtonCommand gccHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccHelpDocID, Resource1.GccHelpCmdText);
				gccHelpDocCmd.CanCustomizeCreate = false;


				CyButtonCommand gccInternalsHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccInternalsHelpDocID, Resource1.GccInternalsHelpCmdTxt);
				gccInternalsHelpDocCmd.CanCustomizeCreate = false;

				CyButtonCommand gccCppHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccCppHelpDocID, Resource1.GccCppHelpCmdTxt);
				gccCppHelpDocCmd.CanCustomizeCreate = false;

				CyButtonCommand gccCppInternalsHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccCppInternalsHelpDocID, Resource1.GccCppInternalsHelpCmdTxt);
				gccCppInternalsHelpDocCmd.CanCustomizeCreate = false;

				CyButtonCommand gccAsHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccAsHelpDocID, Resource1.GccAsHelpCmdTxt);
				gccAsHelpDocCmd.CanCustomizeCreate = false;

				CyButtonCommand gccLdHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccLdHelpDocID, Resource1.GccLdHelpCmdTxt);
				gccLdHelpDocCmd.CanCustomizeCreate = false;

				CyButtonCommand gccLibcHelpDocCmd = CyButtonCommand.Obtain(framework,
					m_gccLibcHelpDocID, Resource1.GccLibcHelpCmdTxt);
				gccLibcHelpDocCmd.CanCustomizeCreate = false;


				// This menu bar is only a carrier for the merge request. Its one top-level link is
				// the Help popup, which is added after all child links are built.
				CyMenuBar helpMenuBar = new CyMenuBar("Documentation Menu");

				// Add all the commandlinks to documentations
				docsLink.CommandLinks.Add(quickStartGuideCmd.CreateCommandLink());
				// Children appear in the order they are added. The two language submenus go in as
				// popup links, not as button links.
				docsLink.CommandLinks.Add(userGuideCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(shortCutsCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(releaseNoteCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(knownProblemSolutionCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(cdsCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(trmDataCmd.CreateCommandLink());
				docsLink.CommandLinks.Add(JCdsDocsLink);
				docsLink.CommandLinks.Add(CCdsDocsLink);
				// The PDL item is always listed, but IsValid reports it valid only while a path
				// provider with a current document is set.
				docsLink.CommandLinks.Add(pdlCmd.CreateCommandLink(true));

				// Each optional guide is listed only if its file exists at this moment. If the app
				// is missing, the path is empty and File.Exists returns false, so the item is left
				// out. A file installed after Init does not appear until the next start.
				if (File.Exists(CAGPath))
					docsLink.CommandLinks.Add(cagCmd.CreateCommandLink());
				if (File.Exists(DPConfigPath))
					docsLink.CommandLinks.Add(dpConfigCmd.CreateCommandLink());
				if (File.Exists(UDBUGPath))
					docsLink.CommandLinks.Add(udbugCmd.CreateCommandLink());
				if (File.Exists(CARGPath))
					docsLink.CommandLinks.Add(cargCmd.CreateCommandLink());

				if (File.Exists(WVRGPath))
					docsLink.CommandLinks.Add(wvrgCmd.CreateCommandLink());

				if (File.Exists(TARGPath))
					docsLink.CommandLinks.Add(targCmd.CreateCommandLink());

				// The GNU popup is attached whatever it contains, so when none of the PDFs exist
				// it is added with no children.
				docsLink.CommandLinks.Add(gdeDocCmdLink);

				// Add all the commandlinks to GNU GDE Documentation
				if (File.Exists(GccHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccHelpDocCmd.CreateCommandLink(true));

				// Every GNU PDF path below depends on GccHelpBase, so an empty base hides all
				// seven items at once.
				if (File.Exists(GccInternalsHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccInternalsHelpDocCmd.CreateCommandLink());

				if (File.Exists(GccCppHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccCppHelpDocCmd.CreateCommandLink());

				if (File.Exists(GccCppInternalsHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccCppInternalsHelpDocCmd.CreateCommandLink());

				if (File.Exists(GccAsHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccAsHelpDocCmd.CreateCommandLink());

				if (File.Exists(GccLdHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccLdHelpDocCmd.CreateCommandLink());

				if (File.Exists(GccLibcHelpDocPath))
					gdeDocCmdLink.CommandLinks.Add(gccLibcHelpDocCmd.CreateCommandLink());

				// Register Product
				CyPopupButtonCommand regCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.RegisterId);
				// Like Documentation, the Register and Support popups merge into the framework's
				// existing items of the same command.
				regCmd.CanCustomizeCreate = false;
				BarPopupButtonLink regLink = new BarPopupButtonLink(regCmd);
				regLink.MergeAction = BarMergeAction.MergeCommandLinks;

				// The leading "&" marks the next character as the menu access key. For a product
				// named P the caption reads "&P...", with P as the key.
				CyButtonCommand registerCreatorCmd = CyButtonCommand.Obtain(framework,
					m_registerCreatorID, "&" + System.Windows.Forms.Application.ProductName + "...");
				registerCreatorCmd.CanCustomizeCreate = false;
				regLink.CommandLinks.Add(registerCreatorCmd.CreateCommandLink());

				CyPopupButtonCommand suppCmd = (CyPopupButtonCommand)m_framework.GetCommand(WellaTo.SupportId);
				suppCmd.CanCustomizeCreate = false;
				BarPopupButtonLink suppLink = new BarPopupButtonLink(suppCmd);
				suppLink.MergeAction = BarMergeAction.MergeCommandLinks;

				CyButtonCommand createCaseCmd = CyButtonCommand.Obtain(framework,
					m_createCaseID, Resource1.CreateCaseCmdText);
				createCaseCmd.CanCustomizeCreate = false;

				CyButtonCommand viewCasesCmd = CyButtonCommand.Obtain(framework,
					m_viewCasesID, Resource1.ViewCasesCmdText);
				viewCasesCmd.CanCustomizeCreate = false;

				CyButtonCommand knowledgebaseCmd = CyButtonCommand.Obtain(framework,
					m_knowledgebaseID, Resource1.KnowledgebaseCmdText);
				knowledgebaseCmd.CanCustomizeCreate = false;

				// Add all the commandlinks to support
				suppLink.CommandLinks.Add(knowledgebaseCmd.CreateCommandLink());
				suppLink.CommandLinks.Add(createCaseCmd.CreateCommandLink());
				suppLink.CommandLinks.Add(viewCasesCmd.CreateCommandLink());

				CyButtonCommand orderCmd = CyButtonCommand.Obtain(framework,
					m_orderID, Resource1.OrderText);
				orderCmd.CanCustomizeCreate = false;

				CyButtonCommand feedbackCmd = CyButtonCommand.Obtain(framework,
					m_feedbackID, Resource1.FeedbackCmdText);
				feedbackCmd.CanCustomizeCreate = false;

				CyButtonCommand aboutCmd = CyButtonCommand.Obtain(framework,
					m_aboutID, Resource1.AboutCmdText);
				aboutCmd.CanCustomizeCreate = false;

				// HelpTopics Menu item needs to be merged beneath Documentations item
				BarCommandLink helpTopicsLink = helpTopicsCmd.CreateCommandLink(false);
				// Using docsLink's full command name as the MergeKey anchors this item relative to
				// the Documentation popup during the merge.
				helpTopicsLink.MergeAction = BarMergeAction.InsertAfter;
				helpTopicsLink.MergeKey = docsLink.CommandCore.FullName;

				CyButtonCommand srgCmd = CyButtonCommand.Obtain(framework,
					m_srgID, Resource1.SrgCmdText);
				srgCmd.CanCustomizeCreate = false;

				// System reference guides needs to be merged behind the documentation menu section.
				BarButtonLink srgLink = new BarButtonLink(srgCmd);
				// The SRG link starts a new group and is anchored to the same Documentation key.
				srgLink.BeginAGroup = true;
				srgLink.MergeAction = BarMergeAction.InsertAfter;
				// The update-manager link built next reads LiveUpdateExePath only here, so it
				// stays disabled for the whole session if the path is null or empty at Init, even
				// if the update tool is installed later.
				srgLink.MergeKey = docsLink.CommandCore.FullName;

				// Software update manager item needs to be merged beneath documentations item
				BarButtonLink swUpdateLink = new BarButtonLink(updateMgrCmd)
				{
					Enabled = string.IsNullOrEmpty(LiveUpdateExePath) ? DefaultableBoolean.False : DefaultableBoolean.True,
					MergeAction = BarMergeAction.InsertAfter,
					MergeKey = docsLink.CommandCore.FullName
				};

				// The training and community links use the same InsertAfter anchor as the topics,
				// SRG and update links, so all five attach next to the Documentation entry.
				BarButtonLink trainingLink = new BarButtonLink(trainingCmd);
				trainingLink.MergeAction = BarMergeAction.InsertAfter;
				trainingLink.MergeKey = docsLink.CommandCore.FullName;

				BarButtonLink communityLink = new BarButtonLink(communityCmd);
				communityLink.MergeAction = BarMergeAction.InsertAfter;
				communityLink.MergeKey = docsLink.CommandCore.FullName;

				// Add all commandlinks to helplink
				helpLink.CommandLinks.Add(helpTopicsLink);
				// docsLink is added after the links that use its name as MergeKey, but the anchor
				// is resolved from the command's name, not from its position in this list.
				helpLink.CommandLinks.Add(srgLink);
				helpLink.CommandLinks.Add(swUpdateLink);
				helpLink.CommandLinks.Add(trainingLink);
				helpLink.CommandLinks.Add(communityLink);
				// Documentation, Register and Support are popups that merge into the framework's
				// own items, while order, feedback and about are plain buttons.
				helpLink.CommandLinks.Add(docsLink);
				helpLink.CommandLinks.Add(regLink);
				helpLink.CommandLinks.Add(suppLink);
				helpLink.CommandLinks.Add(orderCmd.CreateCommandLink());
				helpLink.CommandLinks.Add(feedbackCmd.CreateCommandLink());
				helpLink.CommandLinks.Add(aboutCmd.CreateCommandLink(true));

				// The Help popup is the only link on the carrier bar. RequestMenuMerge then merges
				// it into the main menu.
				helpMenuBar.CommandLinks.Add(helpLink);

				// Merge the commandlinks
				framework.RequestMenuMerge(helpMenuBar);

				// Register Commands' Event Handlers
				framework.RegisterCommandHandler(m_topicsID, this, ContentsClicked);
				// Handlers are keyed by command ID, so an ID registered here must match the one
				// passed to CyButtonCommand.Obtain above, or clicks on that item will not reach
				// this method.
				framework.RegisterCommandHandler(m_releaseNoteID, this, ReleaseNoteDocClicked);
				framework.RegisterCommandHandler(m_userGuideID, this, UserGuideClicked);
				framework.RegisterCommandHandler(m_userGuideZHID, this, UserGuideZHClicked);
				framework.RegisterCommandHandler(m_knownProblemSolutionID, this, KnownProblemSolutionClicked);
				// Popup-parent IDs are registered with this target but without a handler. The
				// popups need this object to answer IsValid for them, and they have no click
				// action of their own.
				framework.RegisterCommandHandler(WellaTo.SystemRefId, this, null);
				framework.RegisterCommandHandler(m_srgID, this, SystemReferenceGuidesClicked);
				framework.RegisterCommandHandler(m_updateMgrID, this, UpdateMgrClicked);
				framework.RegisterCommandHandler(m_quickStartGuideID, this, QuickStartGuideClicked);
				framework.RegisterCommandHandler(m_dataSheetID, this, DataSheetClicked);
				framework.RegisterCommandHandler(m_trmDataID, this, TrmDataClicked);
				framework.RegisterCommandHandler(m_jcdsID, this, JapaneseComponentDatasheetClicked);
				framework.RegisterCommandHandler(m_ccdsID, this, ChineseComponentDataSheetClicked);
				framework.RegisterCommandHandler(WellaTo.JapaneseLanguageId, this, null);
                framework.RegisterCommandHandler(WellaTo.ChineseLanguageId, this, null);
				framework.RegisterCommandHandler(WellaTo.GccDocumentationId, this, null);
				// These registrations repeat the file checks from the menu build, so an item and
				// its handler are both present or both absent, as long as the file does not change
				// between the two checks.
				if (File.Exists(CAGPath))
					framework.RegisterCommandHandler(m_cagID, this, ComponentAuthorGuideClicked);
				framework.RegisterCommandHandler(m_pdlID, this, PdlClicked);
				if (File.Exists(DPConfigPath))
					framework.RegisterCommandHandler(m_DPConfigID, this, DPConfigGuideClicked);
				if (File.Exists(UDBUGPath))
					framework.RegisterCommandHandler(m_udbugID, this, UDBEditorGuideClicked);

				if (File.Exists(CARGPath))
					framework.RegisterCommandHandler(m_cargID, this, CustomizerAPIReferenceGuideClicked);

				if (File.Exists(WVRGPath))
					framework.RegisterCommandHandler(m_wvrgID, this, WarpVerilogReferenceGuideClicked);

				if (File.Exists(TARGPath))
					framework.RegisterCommandHandler(m_targID, this, TunerAPIReferenceGuideClicked);

				if (File.Exists(GccHelpDocPath))
					framework.RegisterCommandHandler(m_gccHelpDocID, this, GccHelpDocClicked);

				if (File.Exists(GccInternalsHelpDocPath))
					framework.RegisterCommandHandler(m_gccInternalsHelpDocID, this, GccInternalsHelpDocClicked);

				if (File.Exists(GccCppHelpDocPath))
					framework.RegisterCommandHandler(m_gccCppHelpDocID, this, GccCppHelpDocClicked);

				if (File.Exists(GccCppInternalsHelpDocPath))
					framework.RegisterCommandHandler(m_gccCppInternalsHelpDocID, this, GccCppInternalsHelpDocClicked);

				if (File.Exists(GccAsHelpDocPath))
					framework.RegisterCommandHandler(m_gccAsHelpDocID, this, GccAsHelpDocClicked);

				if (File.Exists(GccLdHelpDocPath))
					framework.RegisterCommandHandler(m_gccLdHelpDocID, this, GccLdHelpDocClicked);

				if (File.Exists(GccLibcHelpDocPath))
					framework.RegisterCommandHandler(m_gccLibcHelpDocID, this, GccLibcHelpDocClicked);

				// The remaining commands are always on the menu, so their handlers are registered
				// without conditions.
				framework.RegisterCommandHandler(m_feedbackID, this, FeedbackClicked);
				framework.RegisterCommandHandler(m_shortcutsID, this, ShortCutsClicked);
				framework.RegisterCommandHandler(m_createCaseID, this, CreateCaseClicked);
				framework.RegisterCommandHandler(m_viewCasesID, this, ViewCasesClicked);
				framework.RegisterCommandHandler(m_knowledgebaseID, this, KnowledgebaseClicked);
				framework.RegisterCommandHandler(m_registerCreatorID, this, RegisterClicked);
				framework.RegisterCommandHandler(m_aboutID, this, AboutClicked);
				framework.RegisterCommandHandler(m_trainingID, this, TrainingClicked);
				framework.RegisterCommandHandler(m_communityID, this, CommunityClicked);
				framework.RegisterCommandHandler(m_orderID, this, OrderClicked);
			}
		}

		/// <summary>
		/// Does nothing, since all setup has already happened in Init.
		/// </summary>
		public void PostPluginsLoadedInit()
		{
		}

		/// <summary>
		/// Always returns Ok, so this plugin never blocks the application from closing.
		/// </summary>
		public CyClosingResult Closing()
		{
			return CyClosingResult.Ok;
		}

		public void Closed()
		{
		}

		#endregion

		/// <summary>
		/// Returns null if there is no current app, if the repository has no entry under this
		/// plugin's GUID string, or if the stored object is not a CyDocumentationPlugin, because
		/// the "as" cast yields null.
		/// </summary>
		public static CyDocumentationPlugin GetAppPlugin()
		{
			object obj;
			CyApp app = CyApp.GetCurrentApp();
			if (app != null)
			{
				if (app.DataRepository.TryGetValue(m_guid.ToString(), out obj) == true)
				{
					return obj as CyDocumentationPlugin;
				}
			}

			return null;
		}

		/// <summary>
		/// These static accessors pass resource strings through unchanged so that other code can
		/// read the same text and URLs without an instance of this plugin.
		/// </summary>
		public static string TrainingLink
		{
			get
			{
				return Resource1.TrainingURL;
			}
		}

		public static string CommunityLink
		{
			get
			{
				return Resource1.CommunityURL;
			}
		}

		public static string OrderLink
		{
			get
			{
				return Resource1.OrderURL;
			}
		}

		public static string KnowledgebaseText
		{
			get
			{
				return Resource1.KnowledgebaseText;
			}
		}

		public static string KnowledgebaseURL
		{
			get
			{
				return Resource1.KnowledgebaseURL;
			}
		}

		public static string CreateCaseText
		{
			get
			{
				return Resource1.CreateCaseText;
			}
		}

		public static string CreateCaseURL
		{
			get
			{
				return Resource1.CreateCaseURL;
			}
		}

		public static string ViewCasesText
		{
			get
			{
				return Resource1.ViewCasesText;
			}
		}

		public static string ViewCasesURL
		{
			get
			{
				return Resource1.ViewCasesURL;
			}
		}

		public static string NewsAndNotesLink
		{
			get
			{
				return Resource1.NewsAndNotesURL;
			}
		}
		public static string IntroToPrivoNoLink
		{
			get
			{
				return Resource1.IntroToPSoCURL;
			}
		}
		public static string IntroToCreatorLink
		{
			get
			{
				return Resource1.IntroToCreatorURL;
			}
		}
		public static string PrivoNoProgrammerLink
		{
			get
			{
				return Resource1.PrivoNoProgrammerURL;
			}
		}
		public static string IntroToPrivoNo3Link
		{
			get
			{
				return Resource1.IntroToPrivoNo3URL;
			}
		}
		public static string IntroToPrivoNo4Link
		{
			get
			{
				return Resource1.IntroToPrivoNo4URL;
			}
		}
		public static string IntroToPrivoNo5LPLink
		{
			get
			{
				return Resource1.IntroToPrivoNo5LPURL;
			}
		}

		public static string IntroToPrivoNoBleLink
		{
			get
			{
				return Resource1.IntroToPrivoNoBleURL;
			}
		}

		public static string IntroToPRoCBleLink
		{
			get
			{
				return Resource1.IntroToPRoCBleURL;
			}
		}

		/// <summary>
		/// Exposes the command IDs that other code may need to invoke or look up without an
		/// instance of this plugin.
		/// </summary>
		public static CyCommandID FeedBackId
		{
			get { return m_feedbackID; }
		}

		public static CyCommandID ShortCutsId
		{
			get { return m_shortcutsID; }
		}

		public static CyCommandID AboutId
		{
			get { return m_aboutID; }
		}

		/// <summary>
		/// Shows the modal About box over the main form. The list of loaded plugins is passed in.
		/// </summary>
		void AboutClicked(object sender, CyCommandClickedEventArgs e)
		{
			// The using block disposes the dialog once ShowDialog returns.
			using (CyAboutBox dlg = new CyAboutBox(m_framework.Plugins))
			{
				dlg.ShowDialog(m_framework.Form);
			}
		}

		void TrainingClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.TrainingURL);
		}

		void CommunityClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CommunityURL);
		}

		void OrderClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.OrderURL);
		}

		void DataSheetClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.DatasheetURL);
		}

		/// <summary>
		/// Forces the registration dialog to open.
		/// </summary>
		void RegisterClicked(object sender, CyCommandClickedEventArgs e)
		{
			CyApp app = CyApp.GetCurrentApp();
			// Passes the main form's icon when there is a form, and null otherwise.
			CyRegistration.ForceDisplayDialog(app.AppForm, app.AppProductName, app.AppVersionText,
				CyApp.UserRegistrationID, m_framework.DataCollectionInfo, app.AppForm != null ? app.AppForm.Icon : null);
		}

		/// <summary>
		/// The "Contact Us" command (m_feedbackID) opens a page in the local help system rather
		/// than a URL.
		/// </summary>
		void FeedbackClicked(object sender, CyCommandClickedEventArgs e)
		{
			ShowHelpTopic("Provide_Feedback.htm");
		}

		void CreateCaseClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CreateCaseURL);
		}

		void ViewCasesClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.ViewCasesURL);
		}

		void KnowledgebaseClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.KnowledgebaseURL);
		}

		/// <summary>
		/// Help Topics opens the welcome page of the help system.
		/// </summary>
		void ContentsClicked(object sender, CyCommandClickedEventArgs e)
		{
			ShowHelpTopic("Welcome.htm");
		}

		void GccHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccHelpDocPath);
		}

		void GccInternalsHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccInternalsHelpDocPath);
		}

		void GccCppHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccCppHelpDocPath);
		}

		void GccCppInternalsHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccCppInternalsHelpDocPath);
		}

		void GccAsHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccAsHelpDocPath);
		}

		void GccLdHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccLdHelpDocPath);
		}

		void GccLibcHelpDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(GccLibcHelpDocPath);
		}

		/// <summary>
		/// Every help-topic command goes through this one method. The topic is a path relative to
		/// the help content, for example "Welcome.htm".
		/// </summary>
		void ShowHelpTopic(string topic)
		{
			CyApp.CyHelpProvider.ShowHelp(topic);
		}

		void KnownProblemSolutionClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.KpsURL);
		}

		void JapaneseComponentDatasheetClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CdsJapanese);
		}

		void ChineseComponentDataSheetClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CdsChinese);
		}

        /// <summary>
        /// Wraps the path in a ProcessStartInfo with the default settings for that constructor.
        /// </summary>
        private static void LaunchExecutable(string path)
        { 
            ProcessStartInfo processInfo = new ProcessStartInfo(path);
            LaunchExecutable(processInfo);
        }

        /// <summary>
        /// Starts the process without waiting for it, and turns a failure to start into a
        /// user-facing error message instead of an exception.
        /// </summary>
        private static void LaunchExecutable(ProcessStartInfo info)
        {
            // A null start info is ignored without any message.
            if (info == null)
                return;
        
            CyErr result = CyErr.Ok;
            // Call the external process.

            Process process = new Process();
            // The Process object is used only to start the program. It is disposed in the finally
            // block, which frees the handle and does not stop the launched program.
            process.StartInfo = info;

            // Only these three exception types are caught and turned into CyErr values. Any other
            // exception thrown by Start propagates to the caller after the finally block runs.
            try
            {
                process.Start();
            }
            catch(System.InvalidOperationException ioe)
            {
                result = new CyErr("{0}: {1}", info.FileName, ioe.Message);
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                result = new CyErr("{0}: {1}", info.FileName, w32e.Message);
            }
            catch (System.IO.FileNotFoundException fnf)
            {
                result = new CyErr("{0}: {1}", info.FileName, fnf.Message);
            }
            finally
            {
                // Dispose runs whether or not Start succeeded, so the handle is released before
                // the error is reported.
                process.Dispose();
            }

            // A failure whose message contains the "canceled by the user" text is not reported.
            // Any other failure produces one message with the file name and full path.
            if (result.IsNotOk && !result.Message.Contains("The operation was canceled by the user"))
            {
                fmk.ErrorRunningExecutable(CyApp.GetCurrentApp().MessageManager,
                    Path.GetFileName(info.FileName), info.FileName);   
            }
        }

		/// <summary>
		/// Runs the update tool only if the app resolves its path. If the lookup fails, the click
		/// does nothing and shows no message.
		/// </summary>
		void UpdateMgrClicked(object sender, CyCommandClickedEventArgs e)
		{
            string path;
            CyErr result = CyApp.GetLiveUpdateExePath(out path);
            if (result.IsOk)
            {
                LaunchExecutable(path);
            }
		}

		void QuickStartGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(QuickStartGuidePath);
		}

		void ReleaseNoteDocClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(ReleaseNotePath);
		}

		void UserGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CreatorUGURL);
		}

		void UserGuideZHClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.CreatorUG_ZHURL);
		}

		void TrmDataClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenUrl(Resource1.TrmDataURL);
		}

		void SystemReferenceGuidesClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(SystemRefGuidesPath);
		}	

		void ComponentAuthorGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(CAGPath);
		}

        /// <summary>
        /// Other code may set this at any time. While it is null, the PDL command does nothing and
        /// IsValid reports it invalid.
        /// </summary>
        public ICyPdlDocumentationPathProvider PdlDocPathProvder { get; set; }

		/// <summary>
		/// Reads the provider's current document on every click, so it always opens whichever PDL
		/// documentation is current at that moment. A null provider or null document makes the
		/// click do nothing.
		/// </summary>
		void PdlClicked(object sender, CyCommandClickedEventArgs e)
		{
            if (PdlDocPathProvder != null)
            {
                CyAbsPath path = PdlDocPathProvder.CurrentPdlDocumentation;
                if (path != null)
                    OpenFile(path.ToString());
            }
		}

		void DPConfigGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(DPConfigPath);
		}

		void UDBEditorGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(UDBUGPath);
		}

		void CustomizerAPIReferenceGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(CARGPath);
		}

		void WarpVerilogReferenceGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(WVRGPath);
		}

		void TunerAPIReferenceGuideClicked(object sender, CyCommandClickedEventArgs e)
		{
			OpenFile(TARGPath);
		}

		/// <summary>
		/// All local documents go through the document manager's data-sheet opener, whatever their
		/// file type (PDF, CHM or HTML). On failure, the message shows the file name and the full
		/// path.
		/// </summary>
		void OpenFile(string path)
		{
			CyErr err = m_framework.DocumentManager.OpenDataSheet(path, string.Empty);
			if (err.IsNotOk)
			{
				fmk.ErrorOpeningFile(CyApp.GetCurrentApp().MessageManager,
					Path.GetFileName(path), path);
			}
		}

		/// <summary>
		/// Web links open in the default browser. A failure is reported with the URL and the error
		/// text from CyErr.
		/// </summary>
		void OpenUrl(string url)
		{
			// The second argument is passed as 0 for every URL opened here.
			CyErr err = CyWinShell.OpenUrlInDefaultBrowser(url, 0);
			if (err.IsNotOk)
			{
				bse.CannotOpenWebpage(CyApp.GetCurrentApp().MessageManager, url, err.Message);
			}
		}

		#region Constants and Variables

		/// <summary>
		/// Used both as the plugin's display name and as part of the image-strip key.
		/// </summary>
		private const string m_name = "Documentation";

		/// <summary>
		/// Fixed identity of this plugin, used in its descriptor, in the image-strip key and as the
		/// repository key in GetAppPlugin.
		/// </summary>
		private static readonly Guid m_guid = new Guid("{AEF850EF-932A-41cd-8042-AE9604292369}");

		private CyPluginInfo m_info;
		/// <summary>
		/// Index into Resource1.DocumentImages, which Init registers under this plugin's
		/// image-strip key.
		/// </summary>
		private const int m_topicsImageIndex = 1;

		/// <summary>
		/// Set only in Init, and only when the framework passed in is not null. The handlers depend
		/// on it.
		/// </summary>
		private WellaTo m_framework;

		/// <summary>
		/// Every ID lives in the "Help" category. Some IDs take their name from a resource string
		/// instead of a literal, and the TRM data ID reuses the same resource as its menu caption.
		/// </summary>
		private static readonly CyCommandID m_topicsID = CyCommandID.ObtainID("Help", "Topics");
		private static readonly CyCommandID m_releaseNoteID = CyCommandID.ObtainID("Help", "Release Notes");
		private static readonly CyCommandID m_userGuideID = CyCommandID.ObtainID("Help", Resource1.UserGuideCmdName);
		private static readonly CyCommandID m_userGuideZHID = CyCommandID.ObtainID("Help", Resource1.UserGuideZHCmdName);
		private static readonly CyCommandID m_trmDataID = CyCommandID.ObtainID("Help", Resource1.TrmDataCmdText);
		private static readonly CyCommandID m_knownProblemSolutionID = CyCommandID.ObtainID("Help", "Known Problems & Solutions");
		private static readonly CyCommandID m_updateMgrID = CyCommandID.ObtainID("Help", "Update Manager");
		private static readonly CyCommandID m_quickStartGuideID = CyCommandID.ObtainID("Help", "Quick Start Guide");
		private static readonly CyCommandID m_shortcutsID = CyCommandID.ObtainID("Help", "Keyboard Shortcuts");
		private static readonly CyCommandID m_dataSheetID = CyCommandID.ObtainID("Help", "Device Datasheets");
		private static readonly CyCommandID m_jcdsID = CyCommandID.ObtainID("Help", "Device Datasheets (Japanese)");
		private static readonly CyCommandID m_ccdsID = CyCommandID.ObtainID("Help", "Device Datasheets (Chinese)");
		private static readonly CyCommandID m_srgID = CyCommandID.ObtainID("Help", "System Reference Guides");
		private static readonly CyCommandID m_cagID = CyCommandID.ObtainID("Help", "Component Author Guide");
		private static readonly CyCommandID m_pdlID = CyCommandID.ObtainID("Help", "Peripheral Driver Library");
		private static readonly CyCommandID m_DPConfigID = CyCommandID.ObtainID("Help", "Datapath Configure Tool User Guide");
		private static readonly CyCommandID m_udbugID = CyCommandID.ObtainID("Help", "UDB Editor Guide");
		private static readonly CyCommandID m_cargID = CyCommandID.ObtainID("Help", "Customizer API Reference Guide");
		private static readonly CyCommandID m_wvrgID = CyCommandID.ObtainID("Help", "Warp Verilog Reference Guide");
		private static readonly CyCommandID m_targID = CyCommandID.ObtainID("Help", "Tuner API Reference Guide");

		/// <summary>
		/// The GNU IDs pair with the PDF paths below. The first uses a literal name and the rest
		/// use resource text.
		/// </summary>
		private static readonly CyCommandID m_gccHelpDocID = CyCommandID.ObtainID("Help", "GCC");
		private static readonly CyCommandID m_gccInternalsHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccInternalsHelpCmdTxt);
		private static readonly CyCommandID m_gccCppHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccCppHelpCmdTxt);
		private static readonly CyCommandID m_gccCppInternalsHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccCppInternalsHelpCmdTxt);
		private static readonly CyCommandID m_gccAsHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccAsHelpCmdTxt);
		private static readonly CyCommandID m_gccLdHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccLdHelpCmdTxt);
		private static readonly CyCommandID m_gccLibcHelpDocID = CyCommandID.ObtainID("Help", Resource1.GccLibcHelpCmdTxt);
		private static readonly CyCommandID m_feedbackID = CyCommandID.ObtainID("Help", "Contact Us");
		private static readonly CyCommandID m_createCaseID = CyCommandID.ObtainID("Help", Resource1.CreateCaseCmdText);
		private static readonly CyCommandID m_viewCasesID = CyCommandID.ObtainID("Help", Resource1.ViewCasesCmdText);
		private static readonly CyCommandID m_knowledgebaseID = CyCommandID.ObtainID("Help", Resource1.KnowledgebaseCmdText);
		private static readonly CyCommandID m_registerCreatorID = CyCommandID.ObtainID("Help", "Register Product");
		private static readonly CyCommandID m_aboutID = CyCommandID.ObtainID("Help", "About");
		private static readonly CyCommandID m_trainingID = CyCommandID.ObtainID("Help", "Training");
		private static readonly CyCommandID m_supportID = CyCommandID.ObtainID("Help", "Support");
		private static readonly CyCommandID m_communityID = CyCommandID.ObtainID("Help", "Community");
		private static readonly CyCommandID m_orderID = CyCommandID.ObtainID("Help", "Order");

        #endregion

        #region "Help doc path related properties"

        /// <summary>
        /// Returns the shared CyHelpTopics instance. The property is virtual so a subclass can
        /// supply its own.
        /// </summary>
        public virtual CyHelpTopics Topics
        {
            get
            {
                return CyHelpTopics.Instance;
            }
        }

        /// <summary>
        /// "&lt;install&gt;\documentation" when an app exists, or an empty string when it does not.
        /// </summary>
        public virtual string DocumentationPath
        {
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    return Path.Combine(app.InstallLocation, "documentation");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Relative to the install location, for example documentation\help\privono_creator.chm.
        /// </summary>
        public static string HelpFileLeafPath
        {
            get
            {
                string helpPath = Path.Combine("documentation", "help");
                return Path.Combine(helpPath, "privono_creator.chm");
            }
        }

		/// <summary>
		/// For an install location X this returns X\documentation\help\privono_creator.chm, or an
		/// empty string when there is no current app.
		/// </summary>
		public virtual string HelpFilePath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation, HelpFileLeafPath);
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Path.Combine does not resolve "..", so for install location X the result is
        /// X\import\gnu\arm\5.4.1\bin\..\share\doc\gcc-arm-none-eabi\pdf\gcc\. The operating system
        /// resolves the ".." segment when the file is opened.
        /// </summary>
        private string GccHelpBase
        {
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    string armbinbase = Path.Combine(app.InstallLocation, @"import\gnu\arm\5.4.1\bin\");
                    return Path.Combine(armbinbase, @"..\share\doc\gcc-arm-none-eabi\pdf\gcc\"); 
                }

                return string.Empty;
            }
        }
        
		/// <summary>
		/// Each GNU path getter reads GccHelpBase twice and queries the current app each time. An
		/// empty base yields an empty path, which File.Exists in Init treats as absent.
		/// </summary>
		public virtual string GccHelpDocPath
        {
			get
			{
                if (GccHelpBase != string.Empty)
					return Path.Combine(GccHelpBase, "gcc.pdf");

				return string.Empty;
			}
        }            

        public virtual string GccInternalsHelpDocPath
        {
            get
            {
                if (GccHelpBase != string.Empty)
                    return Path.Combine(GccHelpBase, "gccint.pdf");

                return string.Empty;
            }
        }            

        public virtual string GccCppHelpDocPath
        {
            get
            {
                if (GccHelpBase != string.Empty)
                    return Path.Combine(GccHelpBase, "cpp.pdf");
                return string.Empty;
            }
        }            

        public virtual string GccCppInternalsHelpDocPath
        {
            get
            {
                if (GccHelpBase != string.Empty)
                    return Path.Combine(GccHelpBase, "cppinternals.pdf");

                return string.Empty;
            }
        }            

		/// <summary>
		/// The "..\" prefix steps out of the gcc folder, so with base B this resolves to
		/// B\..\as.pdf, that is, the pdf folder itself. The ld and libc paths work the same way.
		/// </summary>
		public virtual string GccAsHelpDocPath
        {
			get
			{
                if (GccHelpBase != string.Empty)
					return Path.Combine(GccHelpBase, @"..\as.pdf");
				return string.Empty;
			}
        }            

        public virtual string GccLdHelpDocPath
        {
			get
			{
                if (GccHelpBase != string.Empty)
					return Path.Combine(GccHelpBase, @"..\ld.pdf");
				return string.Empty;
			}
        }            

        public virtual string GccLibcHelpDocPath
        {
			get
			{
                if (GccHelpBase != string.Empty)
					return Path.Combine(GccHelpBase, @"..\libc.pdf");
				return string.Empty;
			}
        }            

        /// <summary>
        /// "&lt;install&gt;\documentation\release_notes.pdf", or an empty string without an app.
        /// The file is opened without an existence check, so a missing file surfaces as the
        /// OpenFile error message.
        /// </summary>
        public virtual string ReleaseNotePath
        {
            get
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    return Path.Combine(app.InstallLocation,
                        Path.Combine("documentation", "release_notes.pdf"));
                }
                return string.Empty;
            }
        }

		/// <summary>
		/// Unlike the other path properties, this one is static and not virtual, so a subclass
		/// cannot redirect it.
		/// </summary>
		public static string QuickStartGuidePath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "quick_start_guide.pdf"));
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Opens the keyboard-shortcuts page through the same help-topic path as Help Topics and
		/// Contact Us.
		/// </summary>
		void ShortCutsClicked(object sender, CyCommandClickedEventArgs e)
		{
			ShowHelpTopic("understanding_norleno/framework/Keyboard_Shortcuts.htm");
		}

		/// <summary>
		/// Points to an HTML page, which OpenFile passes to the same data-sheet opener used for the
		/// PDFs.
		/// </summary>
		public virtual string SystemRefGuidesPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "system_reference_guides.html"));
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// This virtual path drives three things: whether Init lists the guide, whether the handler
		/// is registered and which file is opened. An override therefore changes all three
		/// together. DPConfig, UDB, CARG, WVRG and TARG work the same way.
		/// </summary>
		public virtual string CAGPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "component_author_guide.pdf"));
				}
				return string.Empty;
			}
		}

		public virtual string DPConfigPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "datapath_config_tool.pdf"));
				}
				return string.Empty;
			}
		}

		public virtual string UDBUGPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    return Path.Combine(app.InstallLocation,
                        Path.Combine("documentation", "udb_editor_guide.pdf"));
                }
				return string.Empty;
			}
		}

		/// <summary>
		/// Compiled help (.chm) rather than PDF. It still opens through OpenFile, as does the Tuner
		/// API guide.
		/// </summary>
		public virtual string CARGPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "customizer_api.chm"));
				}
				return string.Empty;
			}
		}

		public virtual string WVRGPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
                if (app != null)
                {
                    return Path.Combine(app.InstallLocation,
                        Path.Combine("documentation", "warp_verilog_reference.pdf"));
                }
				return string.Empty;
			}
		}

		public virtual string TARGPath
		{
			get
			{
				CyApp app = CyApp.GetCurrentApp();
				if (app != null)
				{
					return Path.Combine(app.InstallLocation,
						Path.Combine("documentation", "tuner_api.chm"));
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Ignores the CyErr returned by the lookup and returns whatever the out parameter holds.
        /// Init treats a null or empty value as "update tool unavailable".
        /// </summary>
        public virtual string LiveUpdateExePath
        {
            get
            {
                string path;
                CyApp.GetLiveUpdateExePath(out path);
                return path;
            }
        }

        #endregion


        #region ICyCommandTarget Members

        /// <summary>
        /// The framework calls this to run the handler that was registered for a clicked command.
        /// The handler is invoked directly, on the calling thread.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
		{
			handler(sender, e);
		}

		/// <summary>
		/// The listed IDs are reported valid unconditionally, including the optional guides,
		/// whether or not Init found their files. IDs not listed, such as m_supportID, return
		/// false.
		/// </summary>
		public bool IsValid(CyCommandID commandId)
		{
			if (commandId == m_aboutID ||
				commandId == m_topicsID ||
				commandId == m_feedbackID ||
				commandId == m_shortcutsID ||
				commandId == m_createCaseID ||
				commandId == m_viewCasesID ||
				commandId == m_registerCreatorID ||
				commandId == m_trainingID ||
				commandId == m_knownProblemSolutionID ||
				commandId == m_updateMgrID ||
				commandId == m_quickStartGuideID ||
				commandId == m_knowledgebaseID ||
				commandId == WellaTo.GccDocumentationId ||
				commandId == m_gccHelpDocID ||
				commandId == m_gccInternalsHelpDocID ||
				commandId == m_gccCppHelpDocID ||
				commandId == m_gccCppInternalsHelpDocID ||
				commandId == m_gccAsHelpDocID ||
				commandId == m_gccLdHelpDocID ||
				commandId == m_gccLibcHelpDocID ||
				commandId == m_releaseNoteID ||
				commandId == m_userGuideID ||
				commandId == m_userGuideZHID ||
				commandId == m_trmDataID ||
				commandId == m_dataSheetID ||
				commandId == WellaTo.SystemRefId ||
				commandId == WellaTo.JapaneseLanguageId ||
				commandId == WellaTo.ChineseLanguageId ||
				commandId == m_ccdsID ||
				commandId == m_jcdsID ||
				commandId == m_srgID ||
				commandId == m_cagID ||
				commandId == m_DPConfigID ||
				commandId == m_udbugID ||
				commandId == m_cargID ||
				commandId == m_wvrgID ||
				commandId == m_targID ||
				commandId == m_communityID ||
				commandId == m_orderID)
			{
				return true;
			}
			else if (commandId == m_pdlID && this.PdlDocPathProvder != null && this.PdlDocPathProvder.CurrentPdlDocumentation != null)
			{
				// The PDL command is valid only while a provider is set and reports a current
				// document, which matches the checks in PdlClicked.
				return true;
			}

			// Any command ID this plugin does not recognize returns false.
			return false;
		}

		#endregion
	}
}
