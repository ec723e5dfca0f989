/*
 * Holds the settings for one archive run and the results gathered during it. Either constructor
 * fills the settings: one from separate values, the other from a CyAutoPmArchiveInfo whose level
 * is turned into a CyArchiverLevel. Both start the results the same way: Err at Ok, an empty
 * DestPath and empty lists of missing files and unfound projects.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Common
{
    class CyArchivingData
    {
        public String   ArchiveName { get; private set; }
        public String   ArchiveLocation { get; set; }
        public bool     IncludeStdGaldeniaLibs { get; private set; }
        public bool     CompressArchive { get; private set; }
        public CyArchiverLevel ArchiveLevel { get; private set; }
        public CyPrjMgmtBaseContainer Source { get; private set; }

        // Archive generation Data
        public String DestPath { get; set; }
        public CyErr Err { get; set; }
        public List<String> MissingFiles { get; set; }
        public List<String> UnfoundProjects { get; set; }

        public CyArchivingData(string archiveName, string archiveLocation, bool includeStdGaldeniaLibs, bool compressArchive, CyArchiverLevel archiveLevel, CyPrjMgmtBaseContainer source)
        {
            this.ArchiveName = archiveName;
            // The location passes through CyPathUtil.MakeSlashesUniform before it is stored.
            this.ArchiveLocation = CyPathUtil.MakeSlashesUniform(archiveLocation);
            this.IncludeStdGaldeniaLibs = includeStdGaldeniaLibs;
            this.CompressArchive = compressArchive;
            this.ArchiveLevel = archiveLevel;
            this.Source = source;

            // Archive generation Data
            this.DestPath = String.Empty;
            // The result properties have public setters, so whoever runs the archive can record an
            // error, a path and lists here after construction.
            this.Err = CyErr.Ok;
            this.MissingFiles = new List<string>();
            this.UnfoundProjects = new List<string>();
        }

        public CyArchivingData(CyAutoPmArchiveInfo info, CyPrjMgmtBaseContainer source)
        {
            this.ArchiveName = info.BundleName;
            this.ArchiveLocation = info.Destination;
            this.IncludeStdGaldeniaLibs = info.IncludeStdCyLibraries;
            this.CompressArchive = info.CompressArchive;
            this.ArchiveLevel = MapArchiveLevel(info.ArchiveLevel, info.IsBundle);
            this.Source = source;

            // Archive generation Data
            this.DestPath = String.Empty;
            this.Err = CyErr.Ok;
            this.MissingFiles = new List<string>();
            this.UnfoundProjects = new List<string>();
        }

        /// <summary>
        /// The bundle flag overrides the level: (Complete, true) gives BUNDLE, and (Complete,
        /// false) gives COMPLETE. Any level other than Typical or Complete falls back to TYPICAL.
        /// </summary>
        private CyArchiverLevel MapArchiveLevel(CyAutoPmArchiveLevel level, bool isBundle)
        {
            if (isBundle)
            {
                return CyArchiverLevel.BUNDLE;
            }
            switch(level)
            {
                case CyAutoPmArchiveLevel.Typical:
                    return CyArchiverLevel.TYPICAL;
                case CyAutoPmArchiveLevel.Complete:
                    return CyArchiverLevel.COMPLETE;
                default:
                    return CyArchiverLevel.TYPICAL;
            }
        }
    }
}
