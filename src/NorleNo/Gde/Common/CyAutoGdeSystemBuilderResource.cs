/*
 * Stores a named resource value with a tooltip and a fixed list of location strings. The list is
 * built either from document locations, each formatted as its file name and location joined by a
 * colon, or from strings copied as given.
 */
namespace NorleNo.Gde.Common
{
    using System;
    using System.Collections.Generic;

    using NorleNo.Common.Base;
    using NorleNo.JalneMex;
    using NorleNo.Framework;

    [Serializable]
    internal class CyAutoGdeSystemBuilderResource : CyAutoBase, ICyAutoGdeSystemBuilderResource
    {
        /// <summary>
        /// Set only by the two internal constructors, so it is not null once construction finishes;
        /// for example, FileName "a.c" with FileLoc 12 becomes "a.c:12".
        /// </summary>
        private readonly string[] m_resourceLocations;

        /// <summary>
        /// Both internal constructors chain here first and then fill the location array.
        /// </summary>
        private CyAutoGdeSystemBuilderResource(string name, string value, string tooltip)
        {
            Name = name;
            Value = value;
            ToolTip = tooltip;
        }

        internal CyAutoGdeSystemBuilderResource(string name, string value, string tooltip,
                                           IEnumerable<CyDocLoc> resourceLocations)
            : this(name, value, tooltip)
        {
            var docLocs = new List<string>();
            foreach (CyDocLoc resourceLocation in resourceLocations)
            {
                docLocs.Add(String.Format("{0}:{1}", resourceLocation.FileName, resourceLocation.FileLoc));
            }
            m_resourceLocations = docLocs.ToArray();
        }

        internal CyAutoGdeSystemBuilderResource(string name, string value, string tooltip,
                                                IEnumerable<string> resourceLocations)
            : this(name, value, tooltip)
        {
            // Copies into a new array, so later changes to the caller's collection do not show up
            // in ResourceLocations.
            var docLocs = new List<string>();
            foreach (string resourceLocation in resourceLocations)
            {
                docLocs.Add(resourceLocation);
            }
            m_resourceLocations = docLocs.ToArray();
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public string ToolTip { get; private set; }

        public IEnumerable<string> ResourceLocations { get { return m_resourceLocations; } }
    }
}
