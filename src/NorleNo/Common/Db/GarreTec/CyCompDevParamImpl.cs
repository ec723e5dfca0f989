/*
 * Holds one component parameter together with per-instance extras: a display name, warning and
 * info counts and messages, and read-only and visibility answers that come from caller-supplied
 * delegates called with the parameter's Name. The constructor hands most values to the base
 * constructor. It passes false for two base arguments and the negation of isFormal for another. It
 * copies the warning and info sequences into lists it owns.
 */
using System;
using System.Collections.Generic;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    // Reusable for internal code
    internal class CyCompDevParamImpl : CyCompDevParam
    {
        private readonly CyInst m_inst;
        private readonly string m_displayName;
        private readonly int m_warningCount;
        private readonly List<string> m_warnings;
        private readonly int m_infoCount;
        private readonly List<string> m_infos;

        private Func<string, bool> m_isParamVisibleDelegate;
        private Func<string, bool> m_isParamReadonlyDelegate;

        public CyCompDevParamImpl(CyInst inst, string name, string displayName, string expr, string exprType, string value, string typeName, string defaultExpr, string tabName,
            string categoryName, string description, bool isHardware, bool isFormal, int errorCount, Object valueObject, IEnumerable<string> errors,
            int warningCount, IEnumerable<string> warnings, int infoCount, IEnumerable<string> infos, Func<string, bool> isParamVisibleDelegate, Func<string, bool>  isParamReadonlyDelegate)
            : base(name, expr, exprType, value, typeName, defaultExpr, tabName, categoryName, description, false, false, isHardware, isFormal, !isFormal, errorCount, valueObject, errors)
        {
            m_inst = inst;
            m_displayName = displayName;
            // The count is kept as given and is not derived from the warnings list, so
            // WarningCount and the number of entries in Warnings can differ; the same holds for
            // the info count.
            m_warningCount = warningCount;

            // AddRange copies the elements, so a null sequence yields an empty list and later
            // changes to the caller's sequence do not show up here.
            m_warnings = new List<string>();
            if (warnings != null)
            {
                m_warnings.AddRange(warnings);
            }
            m_infoCount = infoCount;
            m_infos = new List<string>();
            if (infos != null)
            {
                m_infos.AddRange(infos);
            }

            m_isParamVisibleDelegate = isParamVisibleDelegate;
            m_isParamReadonlyDelegate = isParamReadonlyDelegate;
        }

        /// <summary>
        /// Calls the delegate on every read, so the answer can change while this object lives; a
        /// null delegate throws NullReferenceException here rather than in the constructor.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return m_isParamReadonlyDelegate(Name);
            }
        }

        /// <summary>
        /// Works like IsReadOnly: each read calls the visibility delegate with Name.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return m_isParamVisibleDelegate(Name);
            }
        }

        public override string DisplayName { get { return m_displayName; } }

        public override int WarningCount { get { return m_warningCount; } }
        public override IEnumerable<string> Warnings { get { return m_warnings; } }
        public override int InfoCount { get { return m_infoCount; } }
        public override IEnumerable<string> Infos { get { return m_infos; } }
    }
}
