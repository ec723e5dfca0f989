using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// An instance as its parameter editor (the component's customizer or the default editor)
    /// changes it: expressions are staged by SetParamExpr and given to the instance, evaluated,
    /// by CommitParamExprs. Handed out by CyInstMgr.GetInstEditV1.
    /// </summary>
    public class CyInstEdit : CyInstQuery, ICyInstEdit_v1
    {
        private readonly CyInstBindContext m_context;
        private readonly List<KeyValuePair<string, string>> m_staged = new List<KeyValuePair<string, string>>();
        private object m_customData;

        public CyInstEdit(CyInst inst, CyInstBindContext context)
            : base(inst, context)
        {
            m_context = context;
        }

        public bool SetParamExpr(string paramName, string expr)
        {
            if (string.IsNullOrEmpty(paramName)) return false;
            m_staged.Add(new KeyValuePair<string, string>(paramName, expr ?? string.Empty));
            return true;
        }

        public bool CommitParamExprs()
        {
            if (m_staged.Count == 0) return true;
            CyParamSet edits = new CyParamSet();
            foreach (KeyValuePair<string, string> edit in m_staged)
            {
                CyParam param = edits[edit.Key];
                if (param != null) param.Expression = edit.Value;
                else edits.Add(new CyParam(edit.Key, edit.Value));
            }
            m_staged.Clear();
            return Instance.pvt_SetParams(edits, m_context, true).IsOk;
        }

        public CyCustErr SetCustomData(object o)
        {
            m_customData = o;
            return CyCustErr.OK;
        }

        public new object CustomData
        {
            get { return m_customData; }
        }

        public ICyParamEditor CreateParamEditor(ICyParamEditingControl controlToDisplay)
        {
            return CyInstMgr.GetParamEditor == null ? null : CyInstMgr.GetParamEditor(this, controlToDisplay);
        }

        public ICyTabbedParamEditor CreateTabbedParamEditor()
        {
            return CyInstMgr.GetTabbedParamEditor == null ? null : CyInstMgr.GetTabbedParamEditor(this) as ICyTabbedParamEditor;
        }

        /// <summary>
        /// The path as the design keeps it: relative to the project's folder.
        /// </summary>
        public string CreateDesignPersistantPath(string canonicalPath)
        {
            ICyComponentManager mgr = m_context.ComponentManager;
            CyPrjMgmtProject project = mgr == null ? null : mgr.Project;
            return project == null ? canonicalPath
                : CyApp.GetCurrentApp().PathUtil.CreatePersistent(canonicalPath, project.CanonicalDir, false);
        }

        /// <summary>
        /// The design does not change while one instance is edited, so there is nothing to
        /// report to the customizer.
        /// </summary>
        public void NotifyWhenDesignUpdates(DralaLixUpdated_v1 fnc)
        {
        }
    }
}
