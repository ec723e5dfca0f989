/*
 * Exposes a directive model through the ICyAutoDwrCategoryDirective interface, translating between
 * the model's CyPlaceDirective entries and the interface's directive objects. The model is held
 * only through a weak reference, so each member resolves it through GetModel at call time. Reads
 * return freshly built CyAutoDwrDirective snapshots. Adding and removing go through the model's
 * own methods, which also rewrite its stored data. Each interface member runs its body inside
 * SafeCall or SafeCallCustom from the base class.
 */
using System;
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Directives
{
    class CyAutoDwrCategoryDirective : CyAutoFwkBase, ICyAutoDwrCategoryDirective
    {
        /// <summary>
        /// Weak so that this wrapper does not keep the model alive; every access must go through
        /// GetModel rather than cache the target.
        /// </summary>
        private readonly WeakReference m_model;

        internal CyAutoDwrCategoryDirective(WellaTo fwk, CyPlaceDirModel model) : base(fwk)
        {
            m_model = new WeakReference(model);
        }
        /// <summary>
        /// Resolves m_model through the base Strong helper, passing the message to use when the
        /// model is no longer available.
        /// </summary>
        protected CyPlaceDirModel GetModel() { return Strong<CyPlaceDirModel>(m_model, "Internal Error -- accessing PrivoNo Creator internals after application tear down"); }

        /// <summary>
        /// Maps each enum member to the same-named member of the other enum; a value outside the
        /// listed members throws NotSupportedException instead of passing through.
        /// </summary>
        private CyAutoDwrDirectiveType Convert(CyPlaceDirectiveType type)
        {
            switch (type)
            {
                case CyPlaceDirectiveType.ForceSignal: return CyAutoDwrDirectiveType.ForceSignal;
                case CyPlaceDirectiveType.ForceComponentFixed: return CyAutoDwrDirectiveType.ForceComponentFixed;
                case CyPlaceDirectiveType.ForceComponentUDB: return CyAutoDwrDirectiveType.ForceComponentUDB;
                case CyPlaceDirectiveType.Group: return CyAutoDwrDirectiveType.Group;
                case CyPlaceDirectiveType.INVALID: return CyAutoDwrDirectiveType.INVALID;
                default: throw new NotSupportedException("Unhandled type: " + type);
            }
        }

        /// <summary>
        /// Inverse of the mapping above; both switches must be extended together when a directive
        /// type is added, or round trips will throw.
        /// </summary>
        private CyPlaceDirectiveType Convert(CyAutoDwrDirectiveType type)
        {
            switch (type)
            {
                case CyAutoDwrDirectiveType.ForceSignal: return CyPlaceDirectiveType.ForceSignal;
                case CyAutoDwrDirectiveType.ForceComponentFixed: return CyPlaceDirectiveType.ForceComponentFixed;
                case CyAutoDwrDirectiveType.ForceComponentUDB: return CyPlaceDirectiveType.ForceComponentUDB;
                case CyAutoDwrDirectiveType.Group: return CyPlaceDirectiveType.Group;
                case CyAutoDwrDirectiveType.INVALID: return CyPlaceDirectiveType.INVALID;
                default: throw new NotSupportedException("Unhandled type: " + type);
            }
        }

        /// <summary>
        /// Builds a model directive from caller-supplied info; the three-argument constructor
        /// stores name and value as given, and whitespace is stripped only when they are read back.
        /// </summary>
        private CyPlaceDirective Create(CyAutoDwrDirectiveInfo info)
        {
            return new CyPlaceDirective(Convert(info.Type), info.Name, info.Value);
        }
        /// <summary>
        /// Snapshot of a model entry whose Name and Value come from the whitespace-stripped
        /// getters, so they compare equal with the model again in RemoveDirective.
        /// </summary>
        private CyAutoDwrDirective Create(CyPlaceDirective dir)
        {
            return new CyAutoDwrDirective(Convert(dir.Type), dir.Name, dir.Value);
        }

        #region ICyAutoDwrDirective Members
        IEnumerable<ICyAutoDwrDirective> ICyAutoDwrCategoryDirective.DirectiveEntries 
        { 
            get 
            {
                // A new list is built on every read, so callers get a copy that does not follow
                // later edits to the model.
                return SafeCallCustom(delegate()
                {
                    var list = new List<CyAutoDwrDirective>();
                    var model = GetModel();
                    foreach (var entry in model.Directives)
                    {
                        list.Add(Create(entry));
                    }

                    return list;
                });
            }
        }
        int ICyAutoDwrCategoryDirective.DirectiveCount
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    return GetModel().DirectiveCount;
                });
            }
        }
        CyAutoErr ICyAutoDwrCategoryDirective.AddDirective(CyAutoDwrDirectiveInfo info)
        {
            var err = SafeCall(delegate()
            {
                var model = GetModel();
                // The model appends the directive and rewrites its stored directive data.
                model.AddDirective(Create(info));
                return CyAutoErr.OK;
            });
            return err;
        }
        CyAutoErr ICyAutoDwrCategoryDirective.RemoveDirective(ICyAutoDwrDirective directive)
        {
            var err = SafeCall(delegate()
            {
                var model = GetModel();
                var type = Convert(directive.Type);
                // Iterates over a copy because model.RemoveDirective changes the collection being
                // looped over; only the first entry matching name, value and type is removed, so
                // duplicates need one call each.
                foreach (var dir in new List<CyPlaceDirective>(model.Directives))
                {
                    if (dir.Name == directive.Name && dir.Value == directive.Value && dir.Type == type)
                    {
                        model.RemoveDirective(dir);
                        return CyAutoErr.OK;
                    }
                }
                // When nothing matches, an error result carrying the three fields is returned
                // instead of throwing.
                return new CyAutoErr("Directive not found: Name={0}, Value={1}, Type={2}", directive.Name, directive.Value, directive.Type);
            });
            return err;
        }
        #endregion

        /// <summary>
        /// Immutable value holder returned to automation callers; it keeps no link back to the
        /// model entry it was built from.
        /// </summary>
        class CyAutoDwrDirective : CyAutoMarshalByRefObject, ICyAutoDwrDirective
        {
            public CyAutoDwrDirectiveType Type { get; private set; }

            public String Name { get; private set; }

            public String Value { get; private set; }

            public CyAutoDwrDirective(CyAutoDwrDirectiveType type, String name, String value)
            {
                Name = name;
                Type = type;
                Value = value;
            }
        }
    }
    
}
