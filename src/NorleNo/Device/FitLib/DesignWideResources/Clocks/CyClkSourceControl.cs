/*
 * Wraps the base clock-source box with a strongly typed model reference of type T, kept alongside
 * the untyped model held by the base class. It builds title and frequency strings for the current
 * SignalId from that model. Initialize(T, ICyResourceEditorMgr) must be called before Model or any
 * of the string helpers are used.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
namespace NorleNo.Device.FitLib.DesignWideResources.Clocks 
{
    public class CyClkSourceControl<T> : CyClkSourceControlBase where T : ICyClockModel
    {
        private T m_model;

        protected T Model
        {
            get
            {
                return m_model;
            }
        }

        /// <summary>
        /// The typed field is set before the base Initialize runs, because that call immediately
        /// invokes PutModelDataInEditor, and overrides of it may read Model. The dwrMgr argument is
        /// not used here.
        /// </summary>
        public virtual void Initialize(T modelClone, ICyResourceEditorMgr dwrMgr)
        {
            m_model = modelClone;

            Initialize(modelClone);
        }

        #region Utility Functions

        protected string GetTitleWithFreq()
        {
            string freqStr = string.Empty;
            // For a disabled clock freqStr stays empty, so a signal named CLK yields "CLK " with a
            // trailing space and no frequency.
            if (ClockEnabled)
            {
                CyFrequency freq = Model.GetClockActualFreq(SignalId);
                freqStr = String.Format("({0})", freq.ToString());
            }
            string title = String.Format("{0} {1}", SignalName, freqStr); 

            return title;
        }

        protected string GetAccuracyStr()
        {
            ICyClockInfoQuery clockInfo = Model.GetClockInfoQueryByID(SignalId);
            return CyClockInfo.GetAccuracyStr(clockInfo, "0.###");
        }

        public string[] GetTitleAndFreq()
        {
            return new string[] { SignalName, Model.GetClockActualFreq(SignalId).ToString() };
        }

        #endregion Utility Functions
    }
}
