/*
 * Saves and loads placement results as typed entries in a sectioned archive file. Each public
 * Write/Read pair fixes a section name and an entry type, then calls one of the two protected
 * helpers, which open the file stream and pass it to the multi-archiver. A kind is read back only
 * when the read asks for the same section name and the same generic type its write used. Failures
 * come back as CyErr or CyRsltOrErr values rather than exceptions, so callers must check IsOk
 * before using a result.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Device.FitLib.Models
{
    /// <summary>
    /// Reads and writes named sections of one archive file per kind of placement result; each kind
    /// has its own section name, so writing one section goes through the archiver on the same file.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    public class CyFitFile
    {
        #region Constants
        /// <summary>
        /// Public, so code outside this class can name the elaboration section; the other section
        /// names stay private.
        /// </summary>
        public const string ElabInfoSectionName = "ElabInfoDB";
        /// <summary>
        /// Each section name is the key handed to the archiver, and the Write and Read of a kind
        /// share one constant, so both sides always use the same string.
        /// </summary>
        private const string ClockSectionName = "Clock";
        private const string ClockDomainSectionName = "ClockDomains";
        private const string DmaSectionName = "DMA";
        private const string InterruptSectionName = "Interrupt";
        private const string PinSectionName = "Pin";
        private const string StaticLibrariesSectionName = "StaticLibraries";
        #endregion

        #region Protected Constructors
        /// <summary>
        /// Protected rather than private, so the class can still be derived from even though every
        /// member is static.
        /// </summary>
        protected CyFitFile()
        {
        }
        #endregion

        #region Helper Methods
            
        /// <summary>
        /// Opens with OpenOrCreate so a missing file is created; any exception, including from the
        /// archiver, is returned as an error rather than thrown.
        /// </summary>
        protected static CyErr WriteToFitFile(string filePath, string section, Object data)
        {
            try
            {
                // The using block disposes the stream whether the archiver returns or throws, so
                // the file handle is released before any error is built.
                using (var fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
				{
					// The archiver's own result is returned as it is, so an error it reports
					// reaches the caller without being wrapped again.
					return CyMultiArchiver.WriteEntry(fileStream, section, data);
				}
            }
            catch (Exception e)
            {
                // Wrapping the exception keeps the helper's contract of reporting failure through
                // its return value.
                return new CyErr(e);
            }
        }

        /// <summary>
        /// Never throws: a missing file, an archiver error or an exception all come back as an
        /// error result.
        /// </summary>
        protected static CyRsltOrErr<T> ReadFromFitFile<T>(string filePath, string section)
        {
            // The existence check and the open are separate steps, so a file removed between them
            // shows up as an exception from the open and is caught below.
            if (File.Exists(filePath))
            {
                try
                {
                    // Opened read-only with FileMode.Open, so a read never creates a file.
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        T res;
                        // The out value is used only when the archiver reports success; on failure
                        // it is dropped and only the error is returned.
                        var err = CyMultiArchiver.ReadEntry(fileStream, section, out res);
                        return err.IsOk ? new CyRsltOrErr<T>(res) : new CyRsltOrErr<T>(err);
                    }
                }
                catch (Exception e)
                {
                    return new CyRsltOrErr<T>(e);
                }
            }
            else
            {
                // The message carries the path so the caller can tell which file was missing.
                return new CyRsltOrErr<T>(new CyErr("Provided file '{0}' does not exist.", filePath));
            }
        }        
        #endregion

        #region ElabInfo

        public static CyErr WriteElabInfo(string filePath, CyElabInfoDB resources)
        {
            return WriteToFitFile(filePath, ElabInfoSectionName, resources);
        }

        public static CyRsltOrErr<CyElabInfoDB> ReadElabInfo(string filePath)
        {
            return ReadFromFitFile<CyElabInfoDB>(filePath, ElabInfoSectionName);
        }        
        #endregion

        #region Clock

        public static CyErr WriteClock(string filePath, CyDictionary<string, CyClockPlacement> resources)
        {
            return WriteToFitFile(filePath, ClockSectionName, resources);
        }
        
        public static CyRsltOrErr<CyDictionary<string, CyClockPlacement>> ReadClock(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, CyClockPlacement>>(filePath, ClockSectionName);
        }        
        #endregion

        #region Clock Domain

        public static CyErr WriteClockDomain(string filePath, CyDictionary<string, CyClockDomains> resources)
        {
            return WriteToFitFile(filePath, ClockDomainSectionName, resources);
        }

        public static CyRsltOrErr<CyDictionary<string, CyClockDomains>> ReadClockDomain(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, CyClockDomains>>(filePath, ClockDomainSectionName);
        }        
        #endregion

        #region DMAs
            
        /// <summary>
        /// Stores a name-to-integer-pair map under the DMA section; ReadDma must request the same
        /// pair type to get it back.
        /// </summary>
        public static CyErr WriteDma(string filePath, CyDictionary<string, CyPair<int, int>> resources)
        {
	        return WriteToFitFile(filePath, DmaSectionName, resources);
        }

        public static CyRsltOrErr<CyDictionary<string, CyPair<int, int>>> ReadDma(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, CyPair<int, int>>>(filePath, DmaSectionName);
        }        
        #endregion

        #region Interrupts
            
        /// <summary>
        /// Stores a name-to-integer map under the Interrupt section.
        /// </summary>
        public static CyErr WriteInterrupts(string filePath, CyDictionary<string, int> resources)
        {
        	return WriteToFitFile(filePath, InterruptSectionName, resources);
        }

        public static CyRsltOrErr<CyDictionary<string, int>> ReadInterrupts(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, int>>(filePath, InterruptSectionName);
        }        
        #endregion

        #region Pins

        /// <summary>
        /// Keyed by name, each holding an inner map of names to integer pairs.
        /// </summary>
        public static CyErr WritePins(string filePath, CyDictionary<string, CyDictionary<string, CyPair<int, int>>> resources)
        {
            return WriteToFitFile(filePath, PinSectionName, resources);
        }        

        /// <summary>
        /// The generic type here must match the nested dictionary type given to WritePins, or the
        /// archiver is asked for a different type than was written.
        /// </summary>
        public static CyRsltOrErr<CyDictionary<string, CyDictionary<string, CyPair<int, int>>>> ReadPins(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, CyDictionary<string, CyPair<int, int>>>>(filePath, PinSectionName);
        }        
        #endregion

        #region Static Libraries

        /// <summary>
        /// Stores, for each name, a vector of string and build-type pairs under the StaticLibraries
        /// section.
        /// </summary>
        public static CyErr WriteStaticLibraries(string filePath, CyDictionary<string, CyVector<CyPair<string, CyBuildType>>> data)
        {
            return WriteToFitFile(filePath, StaticLibrariesSectionName, data);
        }        

        /// <summary>
        /// Mirrors WriteStaticLibraries with the same nested type and section name.
        /// </summary>
        public static CyRsltOrErr<CyDictionary<string, CyVector<CyPair<string, CyBuildType>>>> ReadStaticLibraries(string filePath)
        {
            return ReadFromFitFile<CyDictionary<string, CyVector<CyPair<string, CyBuildType>>>>(filePath, StaticLibrariesSectionName);
        }        
        #endregion
    }
}
