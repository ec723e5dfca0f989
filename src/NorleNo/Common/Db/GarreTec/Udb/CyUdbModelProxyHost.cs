using System.Collections.Generic;


using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;


namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>A proxy host for UDB instances.</summary>
    public class CyUdbModelProxyHost : ICyInstHost, ICyHdlNameProvider
    {
        private readonly CyUdbModel m_model;
        private readonly CyInst m_parent;
        public readonly CyInstBindContext EvalContext;

        private object m_invisibleInstAgent;
        private object m_visExprAgent;

        /// <summary>Public Constructor</summary>
        public CyUdbModelProxyHost(CyUdbModel model)
        {
            m_model = model;
            m_parent = null;
            EvalContext = new CyEditorInstBindContext(this);
        }

        /// <summary>Public Constructor</summary>
        public CyUdbModelProxyHost(CyUdbModel model, CyInst parent, CyInstBindContext context)
        {
            m_model = model;
            m_parent = parent;
            EvalContext = context;
        }

        public string FileName { get { return m_model.FileName; } }

        /// <summary>
        /// Interface function: checks whether the hdl canonical basename is declared in the model.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return m_model.IsInUseHdlName(canonicalBaseName);
        }

        public ICyComponentManager Project { get { return m_model.Project; } }

        public CyInst ParentInst { get { return m_parent; } }
        /// <summary>
        /// Instances attached here are always treated as already elaborated.
        /// </summary>
        public bool IsElaborated { get { return true; } }

        public CyStsMsgNoticeSet NoticeSet { get { return m_model.NoticeSet; } }


        /// <summary>Binds this instance to this host and evaluates its parameters.  Cannot insert into our collection since we don't have one.</summary>
        public CyErr InsertInst(CyInst inst)
        {
            // Only a host with a parent instance contributes a name prefix; with no parent the
            // list stays empty and the instance is named for elaboration without any parent
            // hierarchical name.
            var jamThis = new List<string>();
            if (ParentInst != null) jamThis.Add(ParentInst.HierName);
            // The host is set before the name is jammed and parameters are evaluated, so both
            // steps see this proxy as the owner.
            inst.pvt_setHost(this);
            inst.pvt_JamNameForElab(jamThis);
            // Parameters are evaluated against EvalContext, which the one-argument constructor
            // builds around this host and the three-argument constructor takes from the caller.
            inst.EvaluateParams(inst.CreateLocalContext(EvalContext, null));
            return CyErr.Ok;
        }

        /// <summary>
        /// The agent object is created lazily on first access and the same object is returned
        /// afterwards.
        /// </summary>
        public object InvisibleInstAgent { get { return m_invisibleInstAgent ?? (m_invisibleInstAgent = new object()); } }
        public object VisExprAgent { get { return m_visExprAgent ?? (m_visExprAgent = new object()); } }

        /// <summary>
        /// A fresh empty list is returned on every call, because this host keeps no instance
        /// collection of its own.
        /// </summary>
        public IEnumerable<CyInst> Insts { get { return new List<CyInst>(); } }
        public ICyParamsDocument ParamEvaluationDocument { get { return m_model; } }

        /// <summary>
        /// Nothing is ever stored, so removal has nothing to undo and always reports success.
        /// </summary>
        public CyErr RemoveInst(CyInst inst) { return CyErr.Ok; }

        /// <summary>
        /// No shape name is ever reported as available here.
        /// </summary>
        public bool IsAvailableShapeName(string name) { return false; }

        public string GetAvailableShapeName() { return null; }

        public CyEditInstParams EditInstParamDelegate { get { return EditInstStub; } }

        void EditInstStub(CyInst inst) { }

        public void NotifyNameChange(CyInst inst, string newName) { }

        /// <summary>
        /// Interface Function: create a naming reference to an instance
        /// </summary>
        public CyDocLoc CreateDocLoc(CyInst inst) { return CreateDocLoc(inst.ShapeName, "Instance: " + inst.GetUserGivenName()); }

        /// <summary>
        /// Interface Function: create a naming reference to a shape
        /// </summary>
        public CyDocLoc CreateDocLoc(string shapeName, string readable) { return m_model.CreateDocLoc(shapeName, readable); }

        /// <summary>
        /// Create a naming reference to an instance terminal
        /// </summary>
        public CyDocLoc CreateDocLoc(CyInstTerminal term) { return CreateDocLoc(term.ShapeName, "InstTerm: " + term.BaseName); }

        public string CompName { get { return m_model.CompName; } }
        public ICyComponentManager ComponentManager { get { return m_model.Project; } }
        public DralaZaelector ComponentSelector { get { return m_model.ComponentSelector; } }
    }
}
