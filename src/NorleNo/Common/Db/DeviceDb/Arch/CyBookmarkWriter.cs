/*
 * Writes the opening and closing tag lines that bracket sections of a text report, one line per
 * call, to the TextWriter given at construction. WriteStart indents by the style's Indent, writes
 * the name, an optional info attribute, an icon attribute and an optional expanded flag. When the
 * caller passes DEFAULT_ICON, the section name is matched against a fixed table of titles to
 * choose an icon. The chosen icon is then turned into an attribute string, and NO_ICON or any
 * unlisted value leaves the attribute out. The writer keeps no nesting count, so callers must pair
 * each WriteStart with a WriteEnd, using the same style so the two lines line up.
 */
using System;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Writes GALDENIATAG open and close lines that mark report sections. Every WriteStart needs a
    /// matching WriteEnd.
    /// </summary>
    public class CyBookmarkWriter
    {
        /// <summary>
        /// Icon choices for a section. DEFAULT_ICON asks WriteStart to infer one from the section
        /// name. NO_ICON suppresses the icon attribute.
        /// </summary>
        public enum Icon
        {
            DEFAULT_ICON = 0,
            NO_ICON = 1,

            // Tech Mapping icons
            TECHM_ICON = 2,
            TECHM_INITIAL_ICON = 3,
            TECHM_L2M_ICON = 4,
            TECHM_GCLOCK_ICON = 5,
            TECHM_GCONTROL_ICON = 6,
            TECHM_OPT_ICON = 7,
            TECHM_EQNS_ICON = 8,
            TECHM_IOCELLS_ICON = 9,
            TECHM_MACRO_ICON = 10,
            TECHM_MAPPING_ICON = 11,
            TECHM_IOREG_ICON = 12,
            TECHM_CLUSTER_ICON = 13,
            TECHM_CHANNEL_ICON = 14,
            TECHM_PLL_ICON = 15,

            // Place icons
            PLACE_ICON = 16,
            PLACE_CLUSTER_ICON = 17,	//AKA Logic Block
            PLACE_CHANNEL_ICON = 18,
            PLACE_IO_ICON = 19,
            PLACE_LB_ICON = 20,			//AKA Cluster
            PLACE_SUMMARY_ICON = 21,
            PLACE_CLBSUMMARY_ICON = 22,
            PLACE_IOBSUMMARY_ICON = 23,
            PLACE_IOAMPSUMMARY_ICON = 24,
            PLACE_CHIPSUMMARY_ICON = 25,

            // Routing
            ROUTING_ICON = 26,
			ROUTE_UTIL_ICON = 27,	// AKA Routing resource utilization

            // Timing
            TIMING_ICON = 28,	// AKA Clock/Signal Timing Summary
            TIMING_USER_ICON = 29,
            TIMING_PRE_ICON = 30,
            TIMING_TCO_ICON = 31,
            TIMING_TS_ICON = 32,
            TIMING_TSCS_ICON = 33,
            TIMING_TCOEA_ICON = 34,
            TIMING_TCOER_ICON = 35,
            TIMING_TPD_ICON = 36,
            TIMING_TEA_ICON = 37,		// ASYNCH datapath delays
            TIMING_TER_ICON = 38,		// ASYNCH datapath delays

            // Pin Report
            PINOUT_ICON = 39,
            // Other
            DRC_ICON = 40,
            BITSTREAM_ICON = 41
        };

        /// <summary>
        /// Destination for every tag line. It is set once in the constructor, and no call here
        /// flushes or closes it.
        /// </summary>
        TextWriter m_strm;

        public CyBookmarkWriter( TextWriter strm )
        {
            m_strm = strm;
        }

        /// <summary>
        /// Builds one opening line, for example name "tsu", a style with Indent 2, DEFAULT_ICON, no
        /// description and expanded true give `  &lt;GALDENIATAG name="tsu"
        /// icon="FILE_RPT_TIMING_TS" expanded&gt;`. The name and description are written as given,
        /// and attributes always come in the order name, info, icon, expanded.
        /// </summary>
        public void WriteStart( string name, CyPrintStyle style, Icon icon, string description, bool expanded )
        {
            OutputIndent(style);
            m_strm.Write("<GALDENIATAG name=\"{0}\"", name);

            // A null or empty description omits the info attribute entirely rather than writing an
            // empty one.
            if (!string.IsNullOrEmpty(description))
            {
                m_strm.Write(" info=\"{0}\"", description);
            }
            // Only DEFAULT_ICON triggers the lookup by name; any other explicit choice, including
            // NO_ICON, is used as passed.
            if (icon == Icon.DEFAULT_ICON)
            {
                icon = FindDefaultIcon(name);
            }
            string s = IconToString(icon);
            // IconToString returns an empty string for NO_ICON and for values it does not list, so
            // those cases produce no icon attribute.
            if (!string.IsNullOrEmpty(s))
            {
                m_strm.Write(" icon=\"{0}\"", s);
            }

            if (expanded)
            {
                m_strm.Write(" expanded");
            }
            m_strm.WriteLine(">");
        }

        /// <summary>
        /// Shorter overloads fill in no expansion, an empty description (which omits the info
        /// attribute), DEFAULT_ICON and a null style (no indent), in that order of omission.
        /// </summary>
        public void WriteStart( string name, CyPrintStyle style, Icon icon, string description )
        {
            WriteStart( name, style, icon, description, false );
        }

        public void WriteStart( string name, CyPrintStyle style, Icon icon )
        {
            WriteStart( name, style, icon, "", false );
        }

        public void WriteStart( string name, CyPrintStyle style )
        {
            WriteStart( name, style, Icon.DEFAULT_ICON, "", false );
        }

        public void WriteStart( string name )
        {
            WriteStart( name, null, Icon.DEFAULT_ICON, "", false );
        }

        /// <summary>
        /// Closes the most recent section; pass the style used for its WriteStart so the indent
        /// matches.
        /// </summary>
        public void WriteEnd( CyPrintStyle style )
        {
            OutputIndent(style);
            m_strm.WriteLine("</GALDENIATAG>");
        }
        public void WriteEnd( )
        {
            WriteEnd( null );
        }

        /// <summary>
        /// Compares whole strings ignoring case, so "Tsu" matches "TSU" but "TSU paths" does not.
        /// </summary>
        private static bool StringMatches( string s1, string s2 )
        {
            return ( string.Compare( s1, s2, true ) == 0 );
        }

        // If we get a bookmark that has no icon, we will try to find a suitable one from the bookmark string name
        static Icon FindDefaultIcon( string str )
        {
            // Each title is matched exactly, so the order of checks does not change the result.
            // For example "placement" yields PLACE_ICON while "Placement summary" yields
            // PLACE_SUMMARY_ICON. Several listing titles share TECHM_EQNS_ICON, and "Initial
            // Mapping" maps to TECHM_ICON. A name matching no title yields NO_ICON, so no icon
            // attribute is written.
            if ( StringMatches( str, "DESIGN EQUATIONS" ) )
                return Icon.TECHM_EQNS_ICON;
            // Pin
            if ( StringMatches( str, "PINOUT INFORMATION" ) )
                return Icon.PINOUT_ICON;

            // Timing
            if ( StringMatches( str, "Timing Path Analysis" ) )
                return Icon.TIMING_ICON;

            if ( StringMatches( str, "TPD" ) )
                return Icon.TIMING_TPD_ICON;

            if ( StringMatches( str, "TCO" ) )
                return Icon.TIMING_TCO_ICON;

            if ( StringMatches( str, "TSU" ) )
                return Icon.TIMING_TS_ICON;

            if ( StringMatches( str, "TSCS" ) )
                return Icon.TIMING_TSCS_ICON;

            if ( StringMatches( str, "TEA" ) )
                return Icon.TIMING_TEA_ICON;

            if ( StringMatches( str, "TER" ) )
                return Icon.TIMING_TER_ICON;

            if ( StringMatches( str, "TCOEA" ) )
                return Icon.TIMING_TCOEA_ICON;

            if ( StringMatches( str, "TCOER" ) )
                return Icon.TIMING_TCOER_ICON;

            // Routing
            if ( StringMatches( str, "ROUTING RESOURCE UTILIZATION" ) )
                return Icon.ROUTE_UTIL_ICON;

            if ( StringMatches( str, "Global Clock Selection" ) )
                return Icon.TECHM_GCLOCK_ICON;
            if ( StringMatches( str, "IO Register Formation" ) )
                return Icon.TECHM_IOREG_ICON;
            if ( StringMatches( str, "Global Control Selection" ) )
                return Icon.TECHM_GCONTROL_ICON;
            if ( StringMatches( str, "Logic To Memory Mapping" ) )
                return Icon.TECHM_L2M_ICON;
            if ( StringMatches( str, "Technology Mapping" ) )
                return Icon.TECHM_ICON;
            if ( StringMatches( str, "Initial Mapping" ) )
                return Icon.TECHM_ICON;
            if ( StringMatches( str, "Technology mapping summary" ) )
                return Icon.TECHM_MAPPING_ICON;
            if ( StringMatches( str, "IO cell listing" ) )
                return Icon.TECHM_EQNS_ICON;
            if ( StringMatches( str, "Macrocell listing" ) )
                return Icon.TECHM_EQNS_ICON;
            if ( StringMatches( str, "Cluster memory listing" ) )
                return Icon.TECHM_EQNS_ICON;
            if ( StringMatches( str, "Channel memory listing" ) )
                return Icon.TECHM_EQNS_ICON;
            if ( StringMatches( str, "Clock/PLL listing" ) )
                return Icon.TECHM_EQNS_ICON;

            // DRCs
            if ( StringMatches( str, "Design rule checks" ) )
                return Icon.DRC_ICON;

            // Placement
            if ( StringMatches( str, "Logic block placement" ) )
                return Icon.PLACE_LB_ICON;
            if ( StringMatches( str, "Cluster memory placement" ) )
                return Icon.PLACE_CLUSTER_ICON;
            if ( StringMatches( str, "Channel memory placement" ) )
                return Icon.PLACE_CHANNEL_ICON;
            if ( StringMatches( str, "IO cell placement" ) )
                return Icon.PLACE_IO_ICON;
            if ( StringMatches( str, "Placement summary" ) )
                return Icon.PLACE_SUMMARY_ICON;
            if ( StringMatches( str, "Cluster Block Placement summary" ) )
                return Icon.PLACE_CLBSUMMARY_ICON;
            if ( StringMatches( str, "IO Block Placement summary" ) )
                return Icon.PLACE_IOBSUMMARY_ICON;
            if ( StringMatches( str, "IO Ampere Usage summary" ) )
                return Icon.PLACE_IOAMPSUMMARY_ICON;
            if ( StringMatches( str, "Chip resource summary" ) )
                return Icon.PLACE_CHIPSUMMARY_ICON;
            if ( StringMatches( str, "Placement" ) )
                return Icon.PLACE_ICON;

            // The top bookmark
            if ( StringMatches( str, "Bitstream Assembly" ) )
                return Icon.BITSTREAM_ICON;

            // No registered bookmark icon found.
            return Icon.NO_ICON;
        }
        /// <summary>
        /// Writes one space per unit of style.Indent; a null style, as the short overloads pass,
        /// writes no indent.
        /// </summary>
        void OutputIndent( CyPrintStyle style )
        {
            if (style != null)
            {
                int i;
                for ( i = 0; i < style.Indent; i++ )
                    m_strm.Write(' ');
            }
        }

        /// <summary>
        /// Maps an icon to the attribute text. Many tech-mapping icons share "FILE_RPT_TECHM" and
        /// most placement icons share "FILE_RPT_PLACEMENT". The chip summary, route utilization and
        /// mapping summary icons all map to "FILE_RPT_UTILIZATION".
        /// </summary>
        private static string IconToString(Icon icon)
        {
            if (icon != Icon.NO_ICON)
            {
                switch (icon)
                {
                    case Icon.TECHM_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_INITIAL_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_L2M_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_GCLOCK_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_GCONTROL_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_OPT_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_EQNS_ICON:
                        return "FILE_RPT_EQUATION";
                    case Icon.TECHM_IOCELLS_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_MACRO_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_CLUSTER_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_CHANNEL_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.TECHM_PLL_ICON:
                        return "FILE_RPT_TECHM";
                     case Icon.TECHM_MAPPING_ICON:
                        return "FILE_RPT_UTILIZATION";
                    case Icon.TECHM_IOREG_ICON:
                        return "FILE_RPT_TECHM";
                    case Icon.PLACE_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_CLUSTER_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_CHANNEL_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_IO_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_LB_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_SUMMARY_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_CLBSUMMARY_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_IOBSUMMARY_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_IOAMPSUMMARY_ICON:
                        return "FILE_RPT_PLACEMENT";
                    case Icon.PLACE_CHIPSUMMARY_ICON:
                        return "FILE_RPT_UTILIZATION";
                    case Icon.ROUTING_ICON:
                        return "FILE_RPT_ROUTE";
                    case Icon.ROUTE_UTIL_ICON:
                        return "FILE_RPT_UTILIZATION";
                    case Icon.TIMING_ICON:
                        return "FILE_RPT_TIMING";
                    case Icon.TIMING_USER_ICON:
                        return "FILE_RPT_CONSTRAINTS";
                    case Icon.TIMING_PRE_ICON:
                        return "FILE_RPT_CONSTRAINTS";
                    case Icon.TIMING_TCO_ICON:
                        return "FILE_RPT_TIMING_TCO";
                    case Icon.TIMING_TS_ICON:
                        return "FILE_RPT_TIMING_TS";
                    case Icon.TIMING_TSCS_ICON:
                        return "FILE_RPT_TIMING_TSCS";
                    case Icon.TIMING_TCOEA_ICON:
                        return "FILE_RPT_TIMING_TCOEA";
                    case Icon.TIMING_TCOER_ICON:
                        return "FILE_RPT_TIMING_TCOER";
                    case Icon.TIMING_TPD_ICON:
                        return "FILE_RPT_TIMING_TPD";
                    case Icon.TIMING_TEA_ICON:
                        return "FILE_RPT_TIMING_TEA";
                    case Icon.TIMING_TER_ICON:
                        return "FILE_RPT_TIMING_TER";
                    case Icon.PINOUT_ICON:
                        return "FILE_RPT_PINOUT";
                    case Icon.DRC_ICON:
                        return "FILE_RPT_DRC";
                    case Icon.BITSTREAM_ICON:
                        return "FILE_RPT_BITSTREAM";
                }
            }
            // Reached for NO_ICON, DEFAULT_ICON and any value without a case. Its empty result
            // tells WriteStart to skip the icon attribute.
            return "";
        }

    };	/***********  END CLASS   CyBookmarkWriter  ***********/
}
