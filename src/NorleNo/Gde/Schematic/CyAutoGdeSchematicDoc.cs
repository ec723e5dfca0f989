/*
 * Exposes a schematic document to automation as a collection of instances. Each query reads the
 * editor's model through GetGdeDocument and wraps matching model insts in new CyAutoGdeInst
 * objects that share this wrapper's framework. All queries run inside SafeCall or SafeCallCustom.
 * New wrappers are built on every call, so results reflect the model at call time, and two calls
 * return distinct objects for the same inst. A missing document gives zero, an empty list or a
 * null inst rather than an error.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Gde.Schematic
{
    public class CyAutoGdeSchematicDoc : Common.CyAutoGdeDoc<NorleNo.Common.Db.GarreTec.CySchematic>,
        NorleNo.JalneMex.ICyAutoGdeSchematicDoc, NorleNo.JalneMex.ICyAutoGdeInstDoc
    {
        public CyAutoGdeSchematicDoc(Framework.WellaTo fwk, CySchematicDocument editor)
            : base(fwk, editor)
        {
        }

        #region ICyAutoGdeInstDoc Members

        int CyAutomation.ICyAutoGdeInstDoc.InstCount
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        // Count stays 0 when there is no document or no model.
                        int count = 0;
                        var doc = GetGdeDocument();
                        if (doc != null)
                        {
                            var model = doc.Model;
                            if (model != null)
                            {
                                count = model.InstCount;
                            }
                        }
                        return count;
                    });
            }
        }

        IEnumerable<CyAutomation.ICyAutoGdeInst> CyAutomation.ICyAutoGdeInstDoc.Insts
        {
            get
            {
                return base.SafeCallCustom(() =>
                    {
                        // Every inst in the model is wrapped, in model order; with no document the
                        // list is empty.
                        var list = new List<CyAutomation.ICyAutoGdeInst>();

                        var doc = GetGdeDocument();
                        if (doc != null)
                        {
                            var model = doc.Model;
                            foreach (var inst in model.Insts)
                            {
                                list.Add(new CyAutoGdeInst(inst, base.GetFramework()));
                            }
                        }

                        return list;
                   });

            }
        }

        public CyAutomation.CyAutoErr GetInstsBySheetName(string sheetName, out IEnumerable<CyAutomation.ICyAutoGdeInst> insts)
        {
            IEnumerable<CyAutomation.ICyAutoGdeInst> _insts = null;
            CyAutomation.CyAutoErr err = base.SafeCall(() =>
            {
                List<CyAutomation.ICyAutoGdeInst> list = new List<NorleNo.JalneMex.ICyAutoGdeInst>();

                var doc = GetGdeDocument();
                if (doc != null)
                {
                    var model = doc.Model;
                    foreach (var inst in model.Insts)
                    {
                        // Sheet names are matched with ==, so a name that differs only in case
                        // finds nothing. Insts without a Carton or a Sheet are skipped.
                        if (inst.Carton != null && inst.Carton.Sheet != null && 
                                inst.Carton.Sheet.Name == sheetName)
                        {
                            list.Add(new CyAutoGdeInst(inst, base.GetFramework()));
                        }
                    }
                }


                _insts = list;

                // Ok is returned even when nothing matched, together with an empty list.
                return CyAutomation.CyAutoErr.Ok;
            });
            insts = _insts;
            return err;
        }

        CyAutomation.CyAutoErr CyAutomation.ICyAutoGdeInstDoc.GetInstByName(string instName, out CyAutomation.ICyAutoGdeInst _inst)
        {
            // Stays OK when no inst matches; only an exception leaving SafeCallCustom changes it.
            CyAutomation.CyAutoErr err = CyAutomation.CyAutoErr.OK;
            _inst = null;
            try
            {
                _inst = SafeCallCustom(() =>
                    {
                        CyAutomation.ICyAutoGdeInst inst = null;
                        var doc = GetGdeDocument();
                        if (doc != null)
                        {
                            var model = doc.Model;
                            if (model != null)
                            {
                                foreach (var i in model.Insts)
                                {
                                    // Case is ignored by comparing the stored lower-cased name
                                    // with instName.ToLower(). For example, "Pwm_1" finds an inst
                                    // whose LowerCasedName is "pwm_1". The first match wins.
                                    if (i.LowerCasedName == instName.ToLower())
                                    {
                                        inst = new CyAutoGdeInst(i, base.GetFramework());
                                        break;
                                    }
                                }
                            }
                        }
                        return inst;
                    });
            }
            catch (Exception ex)
            {
                // The exception becomes the returned error; _inst stays null because the
                // assignment never completed.
                err = new CyAutomation.CyAutoErr(ex);
            }

            return err;
        }

        #endregion
    }
}
