/*
 * Holds a priority range (minimum, maximum, default) and a direction, either given directly or
 * parsed from a text expression. ParsePriorityInfo splits the text into comma-separated name:value
 * pairs and takes the values by position, ignoring the names. The values go to the string
 * constructor, which maps the direction text to a CyPriorityDir. GetValidPriorities turns the
 * range into a list with the default first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.DesignWideResources
{
    [CySerializable]
    [Guid("06949B10-74F3-4992-AF09-01369B9D16D9")]
    [CyTypeMapper]
    public class CyPriorityInfo
    {
        /// <summary>
        /// These fields are set only in the constructors, and min, max and default are not checked
        /// against each other.
        /// </summary>
        private int m_minPriority;
        private int m_maxPriority;
        private int m_defaultPriority;

        CyPriorityDir m_direction;

        public int Minimum { get { return m_minPriority; } }
        public int Maximum { get { return m_maxPriority; } }
        public int Default { get { return m_defaultPriority; } }
        public CyPriorityDir Direction { get { return m_direction; } }

        public static CyPriorityDir GetDirectionFromString(string direction)
        {
            // The text is matched to the enum names ignoring case, so "ascending" and "ASCENDING"
            // both give Ascending.
            if (String.Equals(direction, CyPriorityDir.Ascending.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return CyPriorityDir.Ascending;
            }
            else if (String.Equals(direction, CyPriorityDir.Descending.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return CyPriorityDir.Descending;
            }
            // Any other text, including null or empty, falls back to Descending.
            return CyPriorityDir.Descending;
        }

        public CyPriorityInfo() : this(0, 0, 0, CyPriorityDir.Descending)
        {
        }

        public CyPriorityInfo(int min, int max, int defaultPriority, string direction) 
			: this (min, max, defaultPriority, GetDirectionFromString(direction))
        {
        }

		public CyPriorityInfo(int min, int max, int defaultPriority, CyPriorityDir direction)
		{
			m_minPriority = min;
			m_maxPriority = max;
			m_defaultPriority = defaultPriority;
            m_direction = direction;
		}

        //The CyArchiver parameter is here for consistency in case the reflection used by the deserializer thinks it needs it.
        protected CyPriorityInfo(CyArchiver ar)
        {
            // This constructor sets nothing, so every field keeps its type default.
            ZalroVio.SuppressUnused(ar);
        }

        public IEnumerable<CyPriority> GetValidPriorities()
        {
            List<CyPriority> priorities = new List<CyPriority>();
            // The default is added first, flagged true, whether or not it lies in the range; min
            // 0, max 3, default 2 gives 2(true), 0, 1, 2, 3. If min is greater than max, only the
            // default entry is returned.
            priorities.Add(new CyPriority(Default, true));
            for (int i = Minimum; i <= Maximum; i++)
            {
                priorities.Add(new CyPriority(i, false));
            }
            return priorities;
        }

        //generates a CyPriorityInfo from the expression min:#, max:#,default:#,direction:data
        public static CyPriorityInfo ParsePriorityInfo(string info)
        {
            // For "min:0, max:7, default:3, direction:Ascending" this gives 0, 7, 3, Ascending.
            // Fewer than four parts throws IndexOutOfRangeException, and a non-numeric value
            // throws FormatException.
            string[] parts = info.Split(',');
            string junk;

            int min = Int32.Parse(GetValue(parts[0], out junk));
            int max = Int32.Parse(GetValue(parts[1], out junk));
            int defaultPriority = Int32.Parse(GetValue(parts[2], out junk));
            string dirData = GetValue(parts[3], out junk);

            return new CyPriorityInfo(min, max, defaultPriority, dirData);
        }

        static private string GetValue(string nameValueString, out string name)
        {
            // A part without ':' throws. If there is more than one ':', only the text between the
            // first and second ':' is returned.
            string[] parts = nameValueString.Split(':');
            name = parts[0].Trim();
            return parts[1].Trim();
        }
    }
}
