/*
 * Parses Verilog and SDF files on first request and keeps them in two dictionaries keyed by file
 * name. Later calls with the same name return the cached result without parsing again. Failed
 * parses are not cached.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf;
using NorleNo.Device.FitLib.Tools.TimingAnalyzer.Verilog;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyStaFileCache
    {
        /// <summary>
        /// The keys are file names exactly as callers pass them, compared with the default
        /// case-sensitive string comparer. Two spellings of the same path are parsed and cached
        /// separately.
        /// </summary>
        private readonly Dictionary<string, CyVerilogFile> m_verilogCache;
        private readonly Dictionary<string, CySdfFile> m_sdfCache;

        public CyStaFileCache()
        {
            m_verilogCache = new Dictionary<string, CyVerilogFile>();
            m_sdfCache = new Dictionary<string, CySdfFile>();
        }

        public CyRsltOrErr<CyVerilogFile> GetOrLoadVerilog(string fileName)
        {
            CyVerilogFile file;
            if (!m_verilogCache.TryGetValue(fileName, out file))
            {
                var rslt = CyVerilogParser.Parse(fileName);
                // A parse error goes back to the caller without being cached, so a later call for
                // the same file tries the parse again.
                if (rslt.IsNotOk) return rslt;

                file = rslt.Value;
                m_verilogCache.Add(fileName, file);
            }
            // A fresh result wrapper is built on each call, but the wrapped CyVerilogFile is the
            // cached instance shared by every caller.
            return new CyRsltOrErr<CyVerilogFile>(file);
        }

        public CyRsltOrErr<CySdfFile> GetOrLoadSdf(string fileName)
        {
            CySdfFile sdf;
            if (!m_sdfCache.TryGetValue(fileName, out sdf))
            {
                var rslt = CySdfParser.Parse(fileName);
                // Same rule as the Verilog path: only successful SDF parses are stored.
                if (rslt.IsNotOk) return rslt; 

                sdf = rslt.Value;
                m_sdfCache.Add(fileName, sdf);
            }
            return new CyRsltOrErr<CySdfFile>(sdf);
        }
    }
}
