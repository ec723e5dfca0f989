/*
 * Builds the four tool pages (assembly, compiler, library generation, linker) used by
 * CyUnregisteredToolChainSettings. Each page starts with an empty settings list and an empty help
 * topic. Because the constructor is private, the factory methods are the only way to create one.
 * While a list stays empty, ID lookups find nothing, and the page's command line holds only the
 * additional flags of a PrivoNo executable project.
 */
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    internal class CyUnregisteredToolSettings : JalvaLorettings
    {
        /// <summary>
        /// This is the same list that the base class wraps as read-only. ReadOnlyCollection is a
        /// view and does not copy, so anything added through this reference would also appear in
        /// Settings.
        /// </summary>
        readonly IList<CyToolChainSetting> m_settings;
        public static CyUnregisteredToolSettings CreateAssemblySettings()
        {
            return new CyUnregisteredToolSettings(
                CyPropertyPagesEnums.Asm,
                CyPrjMgmtResource.AssemblyToolName,
                new List<CyToolChainSetting>(),
                string.Empty
                );
        }

        public static CyUnregisteredToolSettings CreateCompilerSettings()
        {
            return new CyUnregisteredToolSettings(
                CyPropertyPagesEnums.Compile,
                CyPrjMgmtResource.C_Cpp_CompilerToolName,
                new List<CyToolChainSetting>(),
                string.Empty
                );
        }

        public static CyUnregisteredToolSettings CreateLibrarySettings()
        {
            return new CyUnregisteredToolSettings(
                CyPropertyPagesEnums.LibGen,
                CyPrjMgmtResource.LibraryGenToolName,
                new List<CyToolChainSetting>(),
                string.Empty);
        }
        public static CyUnregisteredToolSettings CreateLinkerSettings()
        {
            return new CyUnregisteredToolSettings(
                CyPropertyPagesEnums.Link,
                CyPrjMgmtResource.LinkerToolName,
                new List<CyToolChainSetting>(),
                string.Empty);
        }

        private CyUnregisteredToolSettings(CyPropertyPagesEnums id, string name,
            IList<CyToolChainSetting> settings, string helpTopic)
            : base(id, name, settings, helpTopic)
        {
            m_settings = settings;
        }

        /// <summary>
        /// Forwards unchanged, so with an empty list it returns false for every ID.
        /// </summary>
        public override bool SetValue(string category, string settingId, string value)
        {
            return base.SetValue(category, settingId, value);
        }
    }
}
