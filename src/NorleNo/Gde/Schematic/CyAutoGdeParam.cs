/*
 * Wraps one parameter of one instance for automation callers and holds both only through weak
 * references, so the wrapper does not keep them alive. Each member resolves the references through
 * GetParam or GetInst inside a SafeCallCustom or SafeCall lambda. It then either reads one value
 * from the parameter or asks the instance about that parameter by its canonical name. Nothing is
 * cached: every read goes back to the live objects.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Schematic
{
    public class CyAutoGdeParam : CyAutoBase, ICyAutoGdeParam
    {
        /// <summary>
        /// Weak so that a wrapper kept by an automation caller does not stop the parameter or its
        /// instance from being collected; both references are set once, in the constructor.
        /// </summary>
        private WeakReference m_p = null;
        private WeakReference m_inst = null;

        public CyAutoGdeParam(CyParam p, CyInst inst)
        {
            m_p = new WeakReference(p);
            m_inst = new WeakReference(inst);
        }

        /// <summary>
        /// Resolves the weak reference on every call rather than keeping a strong copy; the message
        /// given to Strong describes the case where the parameter is no longer reachable.
        /// </summary>
        private CyParam GetParam()
        {
            // Its possible that the parent is gone.
            return Strong<CyParam>(m_p, "This parameter is not available.");
        }

        private CyInst GetInst()
        {
            // Its possible that the parent is gone.
            return Strong<CyInst>(m_inst, "This instance is not available.");
        }

        public string ParamName
        {
            get
            {
                return SafeCallCustom<string>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.CanonicalName;
                }
                );
            }
        }

        public string Expression
        {
            get
            {
                return SafeCallCustom<string>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.Expression;
                }
                );
            }
        }

        /// <summary>
        /// The result goes through the local _value because a lambda cannot capture an out
        /// parameter; value is assigned only after SafeCall returns. If the lambda does not reach
        /// the assignment, value stays default(T), for example 0 for int or null for string.
        /// </summary>
        public CyAutoErr GetValue<T>(out T value)
        {
            T _value = default(T);
            CyAutoErr ret = SafeCall(
            () =>
            {
                CyParam p = GetParam();
                // When the stored value is a boxed value type, T must be that exact type: a boxed
                // int read as long throws InvalidCastException instead of converting.
                _value = (T)p.ValueAsObject;
                return (CyAutoErr.Ok);
            }
            );
            value = _value;
            return ret;
        }

        /// <summary>
        /// Read-only, visible and display-on-hover state are decided by the instance, not by the
        /// parameter itself; each query builds a fresh bind context from the instance's host and
        /// names the parameter by its canonical name.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return (SafeCallCustom<bool>(
                () =>
                {
                    CyInst inst = GetInst();
                    CyParam p = GetParam();
                    return inst.IsParamReadonly(new CyEditorInstBindContext(inst.Host), p.CanonicalName, null);
                }
                ));
            }
        }

        public bool IsVisible
        {
            get
            {
                return (SafeCallCustom<bool>(
                () =>
                {
                    CyInst inst = GetInst();
                    CyParam p = GetParam();
                    return inst.IsParamVisible(new CyEditorInstBindContext(inst.Host), p.CanonicalName, null);
                }
                ));
            }
        }

        public bool IsDisplayOnHover
        {
            get
            {
                return (SafeCallCustom<bool>(
                () =>
                {
                    CyInst inst = GetInst();
                    CyParam p = GetParam();
                    return inst.IsParamDisplayOnHover(new CyEditorInstBindContext(inst.Host), p.CanonicalName, null);
                }
                ));
            }
        }

        /// <summary>
        /// The counts and message lists below are read straight from the parameter on every access,
        /// so they reflect its current state rather than a snapshot.
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return SafeCallCustom<int>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.ErrorCount;
                }
                );
            }
        }

        public IEnumerable<string> Errors
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.Errors;
                }
                );
            }
        }

        public int WarningCount
        {
            get
            {
                return SafeCallCustom<int>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.WarningCount;
                }
                );
            }
        }

        public IEnumerable<string> Warnings
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.Warnings;
                }
                );
            }
        }

        public int InfoCount
        {
            get
            {
                return SafeCallCustom<int>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.InfoCount;
                }
                );
            }
        }

        public IEnumerable<string> Infos
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(
                () =>
                {
                    CyParam p = GetParam();
                    return p.Infos;
                }
                );
            }
        }
    }
}
