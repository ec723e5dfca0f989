using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A class for reading and appending object archives into a ZIP file container.<br/>
    /// Example:<br/>
    ///  CyMultiArchiver ma;<br/>
    ///  err = CyMultiArchiver.Create(zipStream, out ma);<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  err = ma.BeginUpdate();<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  ThingOne thing1 = new ThingOne();<br/>
    ///  err = ma.CommitEntry("bob.txt", thing1); ... check error ...<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  ThingTwo thing2 = new ThingTwo();<br/>
    ///  err = ma.CommitEntry("stuff.txt", thing2); ... check error ...<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  ThingThree thing3 = new ThingThree();<br/>
    ///  err = ma.CommitEntry("meta.txt", thing3); ... check error ...<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  ThingFour thing4 = new ThingFour();<br/>
    ///  err = ma.CommitEntry("death.txt", thing4); ... check error ...<br/>
    ///  ... check error ...<br/>
    ///  <br/>
    ///  err = ma.EndUpdate(); ... check error ...<br/>
    /// 
    /// </summary>
    public class CyMultiArchiver
    {
        /// <summary>
        /// Serialises the object only when the zip library asks for its data, which happens during
        /// CommitUpdate, not at Add.
        /// </summary>
        private class CyMultiArchiverDataSource : IStaticDataSource
        {
            public CyMultiArchiverDataSource(object obj)
            {
                m_obj = obj;
            }

            public System.Exception SerializationException
            {
                get { return m_serializationException; }
            }

            //=====================================
            // IStaticDataSource methods
            //=====================================
            public Stream GetSource()
            {
                MemoryStream mem = new MemoryStream();
                try
                {
                    CyArchiver ar = new CyArchiver(mem, CyArchiveType.BINARY_V2);
                    ar.BeginSession();
                    ar.Serialize(m_obj);
                    ar.EndSession();
                    // Rewinds so the zip reader takes the data from the start.
                    mem.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception e)
                {
                    // Hang on to and re-throw our own exceptions.
                    m_serializationException = e;
                    throw;
                }
                return mem;
            }

            // Private member data
            object m_obj;
            System.Exception m_serializationException;
        }

        private CyMultiArchiver(ZipFile zip)
        {
            m_zip = zip;
        }

        // Private member data
        ZipFile m_zip;

        /// <summary>
        /// Constructs a new multi archiver.
        /// <param name="file">The stream of the ZIP file.</param>
        /// </summary>
        public static CyErr Create(Stream file, out CyMultiArchiver ma)
        {
            ma = null;
            try
            {
                ZipFile zip = new ZipFile(file);
                // The caller keeps ownership of the stream; closing this archiver leaves it open.
                zip.IsStreamOwner = false;
                ma = new CyMultiArchiver(zip);
            }
            catch (System.Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }
        public bool EntryExists(string entryName)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return false;
            // The name match ignores case, so names differing only by case count as the same
            // entry.
            int ei = m_zip.FindEntry(entryName, true);
            return ei >= 0;
        }
        public IEnumerable<string> EntryNames
        {
            get
            {
                foreach (ZipEntry entry in m_zip)
                {
                    yield return entry.Name;
                }
            }
        }
        /// <summary>
        /// Any failure to read the count is given as 0.
        /// </summary>
        public long EntryCount
        {
            get
            {
                try
                {
                    return m_zip.Count;
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Gets an entry from the ZIP file.
        /// </summary>
        /// <typeparam name="T">The type of the entry as defined by the caller.</typeparam>
        /// <param name="entryName">The unqique name of the entry.</param>
        /// <returns>The entry.</returns>
        public CyErr GetEntry<T>(string entryName, out T obj)
        {
            obj = default(T);
            object o = null;
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return err;
            try
            {
                // Lookup ignores case, like EntryExists.
                long ei = m_zip.FindEntry(entryName, true);
                if (ei < 0)
                {
                    err = new CyErr("Unable to find entry '{0}'.", entryName);
                }
                else
                {
                    Stream stream = m_zip.GetInputStream(ei);
                    try
                    {
                        CyArchiver ar = new CyArchiver(stream);
                        ar.BeginSession();
                        o = ar.Deserialize();
                        ar.EndSession();
                        obj = (T)o;
                    }
                    finally
                    {
                        if (stream != null) stream.Dispose();
                    }
                }
            }
            catch (InvalidCastException ice)
            {
                // o is set once Deserialize returns, so a failed cast can name the type that was
                // really stored.
                err = new CyErr(ice, "Unable to convert '{0}' to requested type '{1}'.", o.GetType().Name, typeof(T).Name);
            }
            catch (System.Exception e)
            {
                err = new CyErr(e);
            }
            return err;
        }
        /// <summary>
        /// Begins allows for updating an ZIP file.
        /// </summary>
        public CyErr BeginUpdate()
        {
            try
            {
                m_zip.BeginUpdate();
            }
            catch (System.Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }
        /// <summary>
        /// Adds or replaces an ZIP entry.
        /// </summary>
        /// <param name="entryName">The unqique name of the entry, e.g. "bob/hanger.txt".</param>
        /// <param name="obj">The object of the entry.</param>
        public CyErr CommitEntry(string entryName, object obj)
        {
            // Names may not hold characters that are invalid in file names, which rules out '/'
            // and so nested paths.
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return err;
            try
            {
                // Nothing is serialised or written until EndUpdate; serialisation errors show up
                // then.
                m_zip.Add(new CyMultiArchiverDataSource(obj), entryName, s_defaultMethod);
            }
            catch (System.Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }
        public CyErr DeleteEntry(string entryName)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return err;
            try
            {
                m_zip.Delete(entryName);
            }
            catch (System.Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }
        /// <summary>
        /// Ends updating a ZIP file.
        /// </summary>
        public CyErr EndUpdate()
        {
            try
            {
                // All pending adds and deletes are written here, and any serialisation is run at
                // this point.
                m_zip.CommitUpdate();
            }
            catch (System.Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }
        public static CyErr GetFileSection<T>(string file, string section, out T data) 
        {
            CyErr err = CyErr.Ok;
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    err = ReadEntry<T>(fs, section, out data);
                }
                return err;
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                data = default(T);
            }
            return err;
        }
        public static CyErr WriteEntryToFile<T>(string file, string section, T data)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // OpenOrCreate lets the first write make the file; an empty new file must be one
                // the zip library can open for update.
                using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    err = WriteEntry(fs, section, data);
                }
                return err;
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }
            return err;
        }
        // returned value is of type 'object', need conversion to display
        public static CyErr ReadEntry<T>(FileStream file, string entryName, out T obj)
        {
            obj = default(T);
            object o = null;
            // The caller's stream position is restored in finally so shared streams are left where
            // they were.
            long origPos = file.Position;

            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return err;
            try
            {
                using (ZipFile zip = new ZipFile(file))
                {
                    // The file is not closed when this ZipFile is disposed, so the caller's using
                    // block stays in control of it.
                    zip.IsStreamOwner = false; //prevent the FileStream to closed yet as we will use anohter ZipFile to add a new entry. 
                    err = ReadEntry(file.Name, zip, entryName, out o);
                    obj = (T)o;
                }
            }
            catch (InvalidCastException ice)
            {
                return new CyErr(ice, "Unable to convert '{0}' to requested type '{1}'.", o.GetType().Name, typeof(T).Name);
            }
            catch (System.Exception e)
            {
                err = new CyErr(e, string.Format("Unable to read from file, '{0}'. {1}", file.Name, e.Message));
            }
            finally
            {
                // The seek is skipped if the stream has since been closed, so it cannot throw from
                // finally.
                if (file.CanRead)
                    file.Seek(origPos, SeekOrigin.Begin);
            }
            return err;
        }
        public static CyErr WriteEntry(Stream file, string entryName, object obj)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk) return err;

            long origPos = file.Position;
            try
            {
                using (ZipFile zip = new ZipFile(file))
                {
                    zip.IsStreamOwner = false; //prevent the FileStream to closed yet as we will use anohter ZipFile to add a new entry. 
                    zip.BeginUpdate();
                    // An existing entry of the same name is deleted first so the add replaces it
                    // rather than adding a duplicate.
                    ZipEntry ze = zip.GetEntry(entryName);
                    if (ze != null)
                    {
                        zip.Delete(ze);
                    }
                    CyMultiArchiverDataSource dataSource = new CyMultiArchiverDataSource(obj);
                    zip.Add(dataSource, entryName, s_defaultMethod);
                    zip.CommitUpdate();
                    // The zip library may finish without passing on a serialisation failure, so
                    // the data source's stored error is checked as well.
                    if (dataSource.SerializationException != null)
                    {
                        // An exception was encountered during our serialization.  Don't hide it, report to the user.
                        return new CyErr(dataSource.SerializationException, "Unable to add entry '{0}' due to a serialization error: {1}", entryName, dataSource.SerializationException.Message);
                    }
                }
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unexpected exception when processing archive");
            }
            finally
            {
                // This seek has no CanRead check, so a stream closed by the zip library makes it
                // throw.
                file.Seek(origPos, SeekOrigin.Begin);
            }
            return CyErr.Ok;
        }
        private static CyErr IsValidEntryName(string entryName)
        {
            // A null name throws here; every caller runs this check before its own try block.
            int index = entryName.IndexOfAny(Path.GetInvalidFileNameChars());
            if (index >= 0)
            {
                return new CyErr("Illegal character '{0}' in entry name '{1}'", entryName[index], entryName);
            }
            return CyErr.Ok;
        }
        private static CyErr ReadEntry(string filePath, ZipFile zip, string entryName, out object obj)
        {
            obj = null;
            try
            {
                ZipEntry ze = zip.GetEntry(entryName);
                if (ze == null)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' does not exist.", filePath, entryName);
                }
                // Directory entries are rejected by name before reading, so a wrong entry type
                // gives a clear error instead of a failed deserialise.
                if (ze.IsDirectory)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' is a directory but should be a file.", filePath, entryName);
                }
                if (!ze.IsFile)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' is not a file but should be.", filePath, entryName);
                }

                Stream stream = zip.GetInputStream(ze);
                try
                {
                    CyArchiver ar = new CyArchiver(stream);
                    ar.BeginSession();
                    obj = ar.Deserialize();
                    ar.EndSession();
                }
                finally
                {
                    if (stream != null) stream.Dispose();
                }
            }
            catch (Exception e)
            {
                var message = string.Format("Unable to read from file, '{0}'. {1}", filePath, e.Message);
                return new CyErr(e, message);
            }
            return CyErr.Ok;
        }

        // Private constants
        const CompressionMethod s_defaultMethod = CompressionMethod.Deflated;
        /// <summary>
        /// Level 1 is the fastest deflate setting, trading size for speed.
        /// </summary>
        const int s_defaultCompressionLevel = 1;
    }
}
