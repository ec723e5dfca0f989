/*
 * Gives automation callers the parameter list of one instance and a two-step way to change
 * parameters. SetParamExpression only records the new expression text. Nothing reaches the
 * instance until CommitParams applies every recorded entry. The instance is fetched through the
 * CyAutoGdeInst wrapper on each call rather than held directly.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Schematic
{
    public class CyAutoGdeParams : CyAutoBase, ICyAutoGdeParams
    {
        CyAutoGdeInst m_inst = null;
        /// <summary>
        /// Pending expressions keyed by parameter name; setting the same name twice keeps only the
        /// last expression. Entries remain after CommitParams, so a later commit applies them again
        /// along with any new ones.
        /// </summary>
        Dictionary<string, string> m_paramsToCommit = new Dictionary<string, string>();

        public CyAutoGdeParams(CyAutoGdeInst inst)
        {
            m_inst = inst;
        }

        public int ParamCount
        {
            get
            {
                return (m_inst.GetInst().ActiveParamCount);
            }
        }

        public IEnumerable<ICyAutoGdeParam> Params
        {
            get
            {
                return SafeCallCustom<List<ICyAutoGdeParam>>(
                () =>
                {
                    CyInst inst = m_inst.GetInst();
                    List<ICyAutoGdeParam> ret = new List<ICyAutoGdeParam>();
                    // A new wrapper is made for each parameter on every read of Params, so two
                    // reads return distinct wrapper objects over the same parameters.
                    foreach (CyParam p in inst.Params)
                    {
                        ret.Add(new CyAutoGdeParam(p, inst));
                    }
                    return (ret);
                }
                );
            }
        }

        public CyAutoErr SetParamExpression(ICyAutoGdeParam param, string expression)
        {
            return (SafeCall(
            () =>
            {
                if (!m_paramsToCommit.ContainsKey(param.ParamName))
                    m_paramsToCommit.Add(param.ParamName, expression);
                else
                    m_paramsToCommit[param.ParamName] = expression;

                return (CyAutoErr.OK);
            }));
        }

        public CyAutoErr CommitParams()
        {
            return SafeCall(
            () =>
            {
                foreach (string paramName in m_paramsToCommit.Keys)
                {
                    // Each recorded name is looked up in the instance's active parameters, and the
                    // raw expression string is handed to SetStringValue; entries are applied in
                    // the dictionary's key enumeration order.
                    CyParam p = m_inst.GetInst().ActiveParams[paramName];
                    p.SetStringValue(m_paramsToCommit[paramName]);
                }
                return (CyAutoErr.OK);
            }
            );
        }
    }
}
