/*
 * Holds a device's reference-guide paths and two document links, and answers whether a file name
 * matches any stored path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.JalneMex
{
    public class CyAutoPmDevDocs : CyAutoMarshalByRefObject
    {
        private List<string> SystemReferenceGuidePaths { get; set; }
        public string DatasheetUrl { get; private set; }
        public string TechnicalReferenceManualUrl { get; private set; }

        public CyAutoPmDevDocs( List<string> srgPaths, string datasheetUrl, string trmUrl )
        {
            this.SystemReferenceGuidePaths = srgPaths;
            this.DatasheetUrl = datasheetUrl;
            this.TechnicalReferenceManualUrl = trmUrl;
        }

        public bool ContainsSRGPath( string filename )
        {
            foreach( var path in SystemReferenceGuidePaths )
            {
                // Compares only the last path component, ordinally and case-sensitively: for a
                // stored path docs/srg.pdf, srg.pdf matches but SRG.pdf or docs/srg.pdf do not.
                if( string.Equals( Path.GetFileName( path ), filename ) )
                {
                    return true;
                }
            }

            return false;
        }
    } //CyAutoPmDevDocs
} //namespace NorleNo.JalneMex
