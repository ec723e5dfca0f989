/*
 * Exposes one schematic instance to automation as an instance, a shape and a terminal host. The
 * wrapper keeps only the instance's UndoObjId and a weak reference to its host, and nearly every
 * member re-finds the live instance by scanning the host's Insts for that id. Each member does its
 * work inside SafeCall or SafeCallCustom from the framework base. Out results are captured in
 * locals inside the lambda and copied to the out parameter after the call returns. Configure hands
 * off to the instance's parameter setting, and LaunchTuner hands off to the tuner startup.
 */
using System;
using System.Collections.Generic;

using Drawing = System.Drawing;

namespace NorleNo.Gde.Schematic
{
    public class CyAutoGdeInst : NorleNo.Framework.CyAutoFwkBase, NorleNo.JalneMex.ICyAutoGdeInst,
        NorleNo.JalneMex.ICyAutoGdeShape, NorleNo.JalneMex.ICyAutoGdeTermHost
    {
        /// <summary>
        /// Identity used to find the instance again in the host's Insts on each call; it is copied
        /// once, at construction.
        /// </summary>
        private readonly int m_undoObjId;
        /// <summary>
        /// Held weakly so this wrapper does not keep the host alive; GetOwningHost recovers it
        /// through Strong.
        /// </summary>
        private readonly WeakReference m_host;

        public CyAutoGdeInst(NorleNo.Common.Db.GarreTec.CyInst inst, NorleNo.Framework.WellaTo fwk)
            : base(fwk)
        {
            m_undoObjId = inst.UndoObjId;
            m_host = new WeakReference(inst.Host);
        }

        private NorleNo.Common.Db.GarreTec.ICyInstHost GetOwningHost()
        {
            // Strong is given the message to report when the weak reference no longer yields a
            // host.
            return Strong<NorleNo.Common.Db.GarreTec.ICyInstHost>(m_host, "Cannot find backing schematic for this inst!");
        }

        internal NorleNo.Common.Db.GarreTec.CyInst GetInst()
        {
            // The scan does not stop at a match, so with duplicate ids the last one wins: with ids
            // 5, 7, 7 and m_undoObjId 7, the third inst is returned; with no match the result is
            // null.
            NorleNo.Common.Db.GarreTec.CyInst retval = null;
            foreach (var inst in GetOwningHost().Insts)
            {
                if (inst.UndoObjId == m_undoObjId)
                {
                    retval = inst;
                }
            }
            return retval;
        }

        #region ICyAutoGdeInst Members

        string CyAutomation.ICyAutoGdeInst.ComponentName
        {
            get { return base.SafeCallCustom(() => GetInst().ComponentName); }
        }

        public string SheetName
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        var inst = GetInst();
                        // The sheet name is null when the inst has no Carton or the Carton has no
                        // Sheet.
                        return (inst.Carton != null && inst.Carton.Sheet != null) ?
                            inst.Carton.Sheet.Name : null;
                    });
            }
        }

        #endregion


        string CyAutomation.ICyAutoGdeInst.InstName
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        // Unlike GetInst, a missing inst gives an empty name here, and the loop
                        // stops at the first match.
                        string name = string.Empty;
                        var host = GetOwningHost();
                        foreach (var inst in host.Insts)
                        {
                            if (inst.UndoObjId == m_undoObjId)
                            {
                                name = inst.GetUserGivenName();
                                break;
                            }
                        }
                        return name;
                    });
            }
        }

        string CyAutomation.ICyAutoGdeInst.ToolTip
        {
            get { return base.SafeCallCustom(() => GetInst().ToolTipText); }
        }

        string CyAutomation.ICyAutoGdeInst.State
        {
            get { return base.SafeCallCustom(() => GetInst().Shape.StateText); }
        }

        CyAutomation.ICyAutoGdeParams CyAutomation.ICyAutoGdeInst.Params
        {
            // A new parameter wrapper, bound to this inst wrapper, is built on each read.
            get { return base.SafeCallCustom(() => new CyAutoGdeParams(this)); }
        }

        CyAutomation.CyAutoErr CyAutomation.ICyAutoGdeInst.FindExamplePrjs(out string[] result)
        {
            // Set inside the lambda by the filter call; it stays null if the lambda fails before
            // that call.
            string[] _result = null;
            CyAutomation.CyAutoErr err = base.SafeCall(() =>
            {
                var inst = GetInst();
                // The name variations of the inst are the keys that filter the example projects.
                var names = CySchematicEditor.GetNameVariationsForExPrjDialog(inst);
                var prj = base.GetFramework().AutomationHost.AutomationApp.ProjectManager.ExampleProjectBrowser;

                return prj.FilterComponentBasedExamplePrjs(names, out _result);
            });
            result = _result;
            return err;
        }

        CyAutomation.CyAutoErr CyAutomation.ICyAutoGdeInst.Configure(IEnumerable<KeyValuePair<string, string>> paramValues)
        {
            return base.SafeCall(() =>
            {
                // Copying into a dictionary means a repeated key keeps its last value: (A,1) then
                // (A,2) sets A to 2.
                var dict = new Dictionary<string, string>();
                foreach (var kvp in paramValues)
                {
                    dict[kvp.Key] = kvp.Value;
                }

                var inst = GetInst();
                // Builds a full parameter set. Each inst param named in the input gets a deep copy
                // carrying the new expression, and every other param is added unchanged. Input
                // keys that match no param's CanonicalName are ignored.
                var set = new NorleNo.Common.Db.GarreTec.CyParamSet();
                foreach (var param in inst.Params)
                {
                    String newExpr;
                    if (dict.TryGetValue(param.CanonicalName, out newExpr))
                    {
                        var origParam = inst.GetParamByName(param.CanonicalName);
                        // Returning here leaves the inst unchanged, because pvt_SetParams has not
                        // run yet.
                        if (origParam == null)
                        {
                            return new CyAutomation.CyAutoErr(string.Format(
                                "Parameter {0} does not exist on {1}",
                                param.CanonicalName, inst.ComponentName));
                        }
                        var newParam = origParam.DeepCopy(set);
                        // The new value is stored as an expression string, as given by the caller.
                        newParam.Expression = newExpr;
                    }
                    else
                    {
                        set.Add(param);
                    }
                }

                // The whole set is applied in one call, bound in an editor context for the inst's
                // host; the returned error's fields are then converted into an automation error.
                var err = inst.pvt_SetParams(set,
                    new NorleNo.Common.Db.GarreTec.CyEditorInstBindContext(inst.Host),
                    true);

                return CyAutomation.CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace,
                    err.WrappedException, err.Message);
            });
        }

        CyAutomation.CyAutoErr CyAutomation.ICyAutoGdeInst.LaunchTuner(out CyAutomation.ICyAutoGdeTuner tuner)
        {
            // Stays null unless tuner startup reports IsOk, so a failed launch returns a null
            // tuner along with the converted startup error.
            CyAutoGdeTunerWrapper _tuner = null;
            var ret = base.SafeCall(() =>
            {
                var inst = GetInst();
                var trslt = Tuner.CyTunerStartup.StartTunerAutomation(inst);
                if (trslt.IsOk)
                {
                    _tuner = trslt.Value;
                    return CyAutomation.CyAutoErr.OK;
                }
                return Framework.CyAutoHost.CreateAutoErr(trslt.Error);
            });
            tuner = _tuner;
            return ret;
        }

        Drawing.PointF CyAutomation.ICyAutoGdeShape.Location
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        return GetInst().Shape.Location;
                    });
            }
        }

        Drawing.RectangleF CyAutomation.ICyAutoGdeShape.Bounds
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        // Bounds reports the shape's EditBounds.
                        return GetInst().Shape.EditBounds;
                    });
            }
        }

        string CyAutomation.ICyAutoGdeShape.ShapeName
        {
            get { return base.SafeCallCustom(() => GetInst().ShapeName); }
        }

        IEnumerable<string> CyAutomation.ICyAutoGdeShape.Tags
        {
            // Tags come from the inst's Carton, not from its Shape.
            get { return base.SafeCallCustom(() => GetInst().Carton.ShapeTags); }
        }
    }
}
