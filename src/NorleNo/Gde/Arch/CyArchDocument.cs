using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.Arch
{
    /// <summary>
    /// An architecture diagram (.cyarch): a schematic drawn with the diagram's own preferences,
    /// shown by CyArchEditor, opened and saved through the architecture editor factory.
    /// </summary>
    public class CyArchDocument : CySchematicDocument
    {
        private readonly CyArchPreferences m_archPreferences;

        public CyArchDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters, CyArchPreferences preferences)
            : base(framework, mode, defaultSaveAsExt, saveAsFilters, preferences)
        {
            m_archPreferences = preferences;
        }

        public CyArchPreferences ArchShapePreference
        {
            get { return m_archPreferences; }
        }

        protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CySchematic model)
        {
            return new CyArchEditor(model.Project == null ? null : model.Project.Project, Framework, sheet, this);
        }

        protected override ValleRixDocumentFactory<CySchematic> GetFactory()
        {
            return ValleRixPlugin.GetAppPlugin().ArchFactory;
        }
    }
}
