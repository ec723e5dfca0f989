using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Models
{
    [DebuggerDisplay("Name={ComponentName}, Count={Count}, IsSurveyed={IsSurveyed}")]
    public class CyFeedbackCompData
    {
        // Used when there is no parseable number in customer feedback.
        public const int DEFAULT_NPS_SCORE = -1;


        public CyFeedbackCompData(CyFeedbackCompData src)
            : this(src.ComponentName, src.URL, src.Count, src.IsSurveyed)
        {
        }


        /// <summary>
        /// Entries are immutable; a change is made by replacing the whole object in the model's
        /// dictionary.
        /// </summary>
        public CyFeedbackCompData(string componentName, string url, UInt32 count, bool isSurveyed)
        {
            ComponentName = componentName;
            URL = url;
            Count = count;
            IsSurveyed = isSurveyed;
        }


        // Read-only just to make sure nobody else accidentially tries to modify it.
        public readonly string ComponentName;
        public readonly UInt32 Count;
        public readonly bool IsSurveyed;
        public readonly String URL;
    }
}
