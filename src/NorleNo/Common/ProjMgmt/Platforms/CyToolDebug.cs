/*
 * Provides a Debug property page for a project. It holds one general property bag with a single
 * debug-target property whose default and choices come from the IZalroVioSettingsProvider passed
 * in. The page adds no tool arguments and names no tool. The target property becomes read-only
 * when at most one target is available.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;

#endregion

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyToolDebug : JalvaLorettings
    {
        #region // --- Constants ---

        /// <summary>
        /// Used as the insensitive name of the debug target property descriptor.
        /// </summary>
        public const string InsensitiveDebugTargetName = "Debug Target";

        #endregion

        private IZalroVioSettingsProvider m_settingsProvider;

        public CyToolDebug(IZalroVioSettingsProvider settingsProvider)
        {
            m_settingsProvider = settingsProvider;

            InitPropertyPageDefaults();
        }

        /// <summary>
        /// Does not call InitPropertyPageDefaults; it shares the original's provider instance.
        /// </summary>
        public CyToolDebug(CyToolDebug orig)
            : base(orig)
        {
            m_settingsProvider = orig.m_settingsProvider;
        }

        protected override string GetHelpTopic(CyHelpTopics helpTopics)
        {
            return helpTopics.DebugProjectProperties;
        }

        private void InitPropertyPageDefaults()
        {
            // The bag is stored under its own InsensitiveName, with the help topic taken from
            // m_helpTopic.
            CyPropBag bag = new CyGeneralPropBag(m_helpTopic);
            ZalroVioTargetPropDesc desc = new ZalroVioTargetPropDesc(m_settingsProvider);
            bag.AddProp(desc);

            Add(bag.InsensitiveName, bag);
        }

        #region // --- JalvaLorettings overrides ---

        public override CyPropertyPagesEnum PropertyPageEnumVal
        {
            get
            {
                return CyPropertyPagesEnum.Debug;
            }
        }

        public override string InsensitiveName
        {
            get
            {
                return "Debug Page";
            }
        }

        public override string LocalizedName
        {
            get { return CyPrjMgmtResource.DebugPageName; }
        }

        /// <summary>
        /// Returns an empty list, so this page contributes no command-line options.
        /// </summary>
        public override IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj)
        {
            return new List<string>();
        }

        public override string GetTool()
        {
            return String.Empty;
        }

        #endregion
    }

    internal class ZalroVioTargetPropDesc : CyToolChainPropDesc
    {
        private IZalroVioSettingsProvider m_settingsProvider;

        public ZalroVioTargetPropDesc(ZalroVioTargetPropDesc orig)
            : base(orig)
        {
            m_settingsProvider = orig.m_settingsProvider;
        }

        /// <summary>
        /// Declares a string-typed property named by InsensitiveDebugTargetName, with an
        /// empty-string default and a value-list delegate that always returns an empty list.
        /// </summary>
        private ZalroVioTargetPropDesc()
            : base(typeof(string), ProtectedDefault,
                delegate(CyToolChainPropDesc desc, CyPropBag bag) { return new List<string>(); },
                null, null, null, true, CyToolDebug.InsensitiveDebugTargetName)
        {
        }

        internal ZalroVioTargetPropDesc(IZalroVioSettingsProvider settingsProvider)
            : this()
        {
            // This constructor chains to the private one, then binds the provider.
            Initialize(settingsProvider);
        }

        private void Initialize(IZalroVioSettingsProvider settingsProvider)
        {
            // The provider must be stored first, because DefaultValue reads it in the next step.
            m_settingsProvider = settingsProvider;
            // Seeds the current value from the provider's default debug target.
            SetValueFromString(DefaultValue.ToString(), true);
            ValueSet = settingsProvider.AvailableDebugTargets;
        }

        #region // --- implementation of CyPropDescPage<DebugTarget> ---

        protected override string ProtectedCategory { get { return CyPrjMgmtResource.GeneralPageName; } }

        // Localized.
        protected override string ProtectedName { get { return CyPrjMgmtResource.DebugTargetName; } }

        protected override string ProtectedDesc { get { return CyPrjMgmtResource.DebugTargetDesc; } }

        protected override ICollection ProtectedValues
        {
            // Reads the provider on each access rather than keeping a local copy.
            get { return m_settingsProvider.AvailableDebugTargets; }
        }

        protected static object ProtectedDefault { get { return String.Empty; } }

        public override object DefaultValue
        {
            // The getter always asks the provider, so a value stored through the setter is not
            // what this getter returns.
            get { return m_settingsProvider.DefaultDebugTarget; }
            set
            {
                base.DefaultValue = value;
            }
        }

        public override bool IsReadOnly
        {
            // With zero or one target in ValueSet, e.g. a single available target, the value
            // cannot be edited.
            get { return ValueSet.Count <= 1; }
        }

        #endregion
    }
}
