/*
 * Builds a virtual folder tree of referenced files, along with sorted sets of include directories
 * and defines, and saves it to or loads it from XML. The public AddFile turns a fake absolute path
 * into a path relative to an anchor, walks or creates nested CyPathFolder nodes under the root
 * ".", and stores a CyPathFile in the innermost folder. GenerateXml writes the include dirs, then
 * the defines, then the folder tree, with each folder's files before its subfolders. ParseFromXml
 * validates the text against a schema found under the install location and then rebuilds the same
 * three parts. GetFiles flattens the tree back into pairs of relative path and file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Builds an XML tree that represents file system folder structures
    /// </summary>
    [DebuggerDisplay("Folder Count={m_root.m_folders.Count}, File Count={m_root.m_files.Count}")]
    public class CyReferencePathDict
    {
        /// <summary>
        /// One node of the tree, with subfolders keyed by name in a default, case-sensitive
        /// dictionary, so "Src" and "src" are different folders.
        /// </summary>
        [DebuggerDisplay("FolderName={Name}")]
        private class CyPathFolder
        { 
            internal string Name;

            private Dictionary<string, CyPathFolder> m_folders;
            private List<CyPathFile> m_files;

            internal CyPathFolder(string name)
            {
                Name = name;
                m_folders = new Dictionary<string, CyPathFolder>();
                m_files = new List<CyPathFile>();
            }

            /// <summary>
            /// Called once for each path segment by the outer AddFile as it walks down from the
            /// root.
            /// </summary>
            internal CyPathFolder CreateOrGetSubFolder(string folderName)
            {
                return m_folders.GetOrCreateEntry(
                    folderName,
                    () => new CyPathFolder(folderName));
            }

            /// <summary>
            /// Appends without checking for duplicates, so the same file name added twice to one
            /// folder is kept twice and written twice.
            /// </summary>
            internal void AddFile(string fileName, string filePath, CyBuildType buildType, bool copyLocal, bool isConfig = false)
            {
                m_files.Add(new CyPathFile(fileName, filePath, buildType, copyLocal, isConfig));
            }

            #region Naive Replacement
            /// <summary>
            /// Used only while parsing, to attach nodes that are already built. Dictionary.Add
            /// throws ArgumentException when a sibling folder with the same name already exists.
            /// </summary>
            internal void AddFolder(CyPathFolder folder)
            {
                m_folders.Add(folder.Name, folder);
            }

            internal void AddFile(CyPathFile file)
            {
                m_files.Add(file);
            }
            #endregion

            /// <summary>
            /// Writes a folder element, then every file, then each subfolder recursively, so the
            /// output nests the same way the tree does. It stops at the first child that fails and
            /// returns that error. Exceptions thrown by the writer are turned into a CyErr.
            /// </summary>
            internal CyErr GenerateXml(XmlWriter writer)
            {
                CyErr err = CyErr.Ok;
                try
                {
                    writer.WriteStartElement(FOLDER_ELEMENT);
                    writer.WriteAttributeString(FOLDER_ATTR_NAME, Name);
                    foreach (CyPathFile file in m_files)
                    {
                        err = file.GenerateXml(writer);
                        if (err.IsNotOk)
                        {
                            return err;
                        }
                    }
                    foreach (CyPathFolder folder in m_folders.Values)
                    {
                        err = folder.GenerateXml(writer);
                        if (err.IsNotOk)
                        {
                            return err;
                        }
                    }

                    writer.WriteEndElement();
                }
                catch (Exception e)
                {
                    return new CyErr(e);
                }
                return err;
            }

            /// <summary>
            /// Builds the node that GenerateXml writes. The folderName attribute is required and
            /// must not be empty. Files are read before subfolders, and the first file or subfolder
            /// that fails aborts the whole parse with its error.
            /// </summary>
            internal static CyRsltOrErr<CyPathFolder> ParseFromXml(XmlElement folderNode)
            {
                string name = folderNode.GetAttribute(FOLDER_ATTR_NAME);
                if (string.IsNullOrEmpty(name))
                {
                    return new CyRsltOrErr<CyPathFolder>(new CyErr("Invalid XML format"));
                }

                CyPathFolder folder = new CyPathFolder(name);
                // An XPath name test with no axis selects only direct child elements with that
                // name, so deeper files are reached through the recursive call for their own
                // folder.
                foreach (XmlNode node in folderNode.SelectNodes(FILE_ELEMENT))
                {
                    if (node is XmlElement)
                    {
                        var fileResult = CyPathFile.ParseFromXml(node as XmlElement);
                        if (fileResult.IsOk)
                        {
                            folder.AddFile(fileResult.Value);
                        }
                        else
                        {
                            return new CyRsltOrErr<CyPathFolder>(fileResult.Error);
                        }
                    }
                    else
                    {
                        return new CyRsltOrErr<CyPathFolder>(new CyErr("Invalid XML format"));
                    }
                }
                foreach (XmlNode node in folderNode.SelectNodes(FOLDER_ELEMENT))
                {
                    if (node is XmlElement)
                    {
                        var subFolderResult = ParseFromXml(node as XmlElement);
                        if (subFolderResult.IsOk)
                        {
                            folder.AddFolder(subFolderResult.Value);
                        }
                        else
                        {
                            return new CyRsltOrErr<CyPathFolder>(subFolderResult.Error);
                        }
                    }
                    else
                    {
                        return new CyRsltOrErr<CyPathFolder>(new CyErr("Invalid XML format"));
                    }
                }

                return new CyRsltOrErr<CyPathFolder>(folder);
            }

            /// <summary>
            /// Yields lazily, and each level prefixes its own Name. Example: root "." holding
            /// folder "src" holding "main.c": the inner call yields "src" combined with "main.c",
            /// and the root then prefixes ".", giving ".", "src", "main.c" joined by the platform
            /// separator.
            /// </summary>
            internal IEnumerable<Tuple<string, CyPathFile>> GetFiles()
            {
                foreach (var file in m_files)
                {
                    yield return new Tuple<string, CyPathFile>(Path.Combine(Name, file.FileName), file);
                }

                foreach (var folder in m_folders.Values)
                {
                    IEnumerable<Tuple<string, CyPathFile>> subFiles = folder.GetFiles();
                    foreach (var file in subFiles)
                    {
                        yield return new Tuple<string, CyPathFile>(Path.Combine(Name, file.Item1), file.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Relative to the install location; ParseFromXml combines the two to register the schema.
        /// </summary>
        private const string SCHEMA = @"dtd/cyrefpathdict.xsd";
        /// <summary>
        /// The target namespace under which the schema is registered for validation.
        /// </summary>
        private const string NAMESPACE_URI = @"http://galdenia.com/xsd/cyrefpathdict";

        private const string XML_ROOT = "ReferencedFiles";
        private const string XML_INCLUDE_DIRS = "IncludeDirs";
        private const string XML_INCLUDE_DIR = "Dir";
        private const string XML_ADDL_DEFINES = "Defines";
        private const string XML_ADDL_DEFINE = "Define";

        /// <summary>
        /// The fileName and buildType attribute names are also used on include-dir Dir elements.
        /// </summary>
        internal const string FILE_ELEMENT = "file";

        internal const string FILE_ATTR_NAME = "fileName";
        internal const string FILE_ATTR_PHYSICAL_PATH = "physicalFilePath";
        internal const string FILE_ATTR_BUILD_TYPE = "buildType";
        internal const string FILE_ATTR_COPY_LOCAL = "copyLocal";
        /// <summary>
        /// The IsConfig value is written and read under this attribute name.
        /// </summary>
        internal const string FILE_ATTR_IS_TEMPLATE = "isTemplate";
        private const string FOLDER_ELEMENT = "folder";
        private const string FOLDER_ATTR_NAME = "folderName";

        /// <summary>
        /// Named "." when created by the public constructor; AddFile treats a leading "." segment
        /// as this root.
        /// </summary>
        private CyPathFolder m_root;
        /// <summary>
        /// Sorted sets drop duplicate entries and enumerate in sorted order, so the XML lists
        /// include dirs and defines in that order, whatever order they were added in.
        /// </summary>
        private ISet<Tuple<string, CyBuildType>> m_includePaths;
        private ISet<string> m_defines;

        public CyReferencePathDict()
            : this(new CyPathFolder("."), new SortedSet<Tuple<string, CyBuildType>>(), new SortedSet<string>())
        {}

        /// <summary>
        /// Used by ParseFromXml to install the parts it rebuilt.
        /// </summary>
        private CyReferencePathDict(CyPathFolder root, ISet<Tuple<string, CyBuildType>> includePaths, ISet<string> defines)
        {
            m_root = root;
            m_includePaths = includePaths;
            m_defines = defines;
        }

        public void AddIncludePath(Tuple<string, CyBuildType> path)
        {
            m_includePaths.Add(path);
        }

        public void AddDefine(string define)
        {
            m_defines.Add(define);
        }

        /// <summary>
        /// The file goes into the tree only when fakePath can be made relative to anchor. The
        /// result is the conversion's Error either way. Only the physical path is kept as given;
        /// the relative path decides where the file sits in the tree.
        /// </summary>
        public CyErr AddFile(CyAbsPath physicalFilePath, CyAbsPath fakePath, CyBuildType buildType, bool copyLocal, CyAbsPath anchor, bool isConfig = false)
        {
            CyRsltOrErr<CyPerPath> relFilePath = CyPerPath.Convert(fakePath, anchor);

            if (relFilePath.IsOk)
            {
                this.AddFile(physicalFilePath.ToString(), buildType, relFilePath.Value.ToString(), copyLocal, isConfig);
            }

            return relFilePath.Error;
        }

        /// <summary>
        /// Example: "src\lib\a.c" splits into ["src","lib"] with name "a.c"; the first segment is
        /// not ".", so src and then lib are created under the root. For ".\src\a.c" the "." segment
        /// matches the root and is skipped. For a bare "a.c" the directory name is "", which splits
        /// into [""]; that empty segment is skipped and the file lands in the root.
        /// </summary>
        private void AddFile(string physicalFilePath, CyBuildType buildType, string virtualFilePath, bool copyLocal, bool isConfig = false)
        {
            var folders = Path.GetDirectoryName(virtualFilePath).Split(Path.DirectorySeparatorChar);
            var fileName = Path.GetFileName(virtualFilePath);
            int i = 0;
            if (m_root.Name == folders[0] || folders[0].Length == 0)
            {
                i++;
            }

            CyPathFolder innermostFolder = m_root;
            for ( ; i < folders.Length; i++)
            {
                innermostFolder = innermostFolder.CreateOrGetSubFolder(folders[i]);
            }

            innermostFolder.AddFile(fileName, physicalFilePath, buildType, copyLocal, isConfig);
        }

        /// <summary>
        /// Lazy: the tree is read as the caller enumerates, and adding files meanwhile makes the
        /// underlying List or Dictionary throw InvalidOperationException.
        /// </summary>
        public IEnumerable<Tuple<string, CyPathFile>> GetFiles()
        {
            return m_root.GetFiles();
        }

        /// <summary>
        /// Returns the live set itself, so changes made by the caller change this dictionary.
        /// </summary>
        public ICollection<Tuple<string, CyBuildType>> GetIncludeDirs()
        {
            return m_includePaths;
        }

        /// <summary>
        /// Returns the live set itself, so changes made by the caller change this dictionary.
        /// </summary>
        public ICollection<string> GetDefines()
        {
            return m_defines;
        }

        /// <summary>
        /// Produces ReferencedFiles containing IncludeDirs, then Defines, then a single folder
        /// element for the root. The root element is closed even when the folder tree reports an
        /// error. That error is returned after the writer is disposed, which flushes the output to
        /// dst.
        /// </summary>
        public CyErr GenerateXml(TextWriter dst)
        {
            CyErr err = CyErr.Ok;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            settings.CheckCharacters = true;
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(dst, settings))
            {
                writer.WriteStartElement(XML_ROOT);
                writer.WriteStartElement(XML_INCLUDE_DIRS);
                foreach (var dir in m_includePaths)
                {
                    writer.WriteStartElement(XML_INCLUDE_DIR);
                    writer.WriteAttributeString(FILE_ATTR_NAME, dir.Item1);
                    writer.WriteAttributeString(FILE_ATTR_BUILD_TYPE, dir.Item2.ToString());
                    writer.WriteEndElement();
                }
                
                writer.WriteEndElement();
                writer.WriteStartElement(XML_ADDL_DEFINES);
                foreach (var define in m_defines)
                {
                    writer.WriteElementString(XML_ADDL_DEFINE, define);
                }
                writer.WriteEndElement();

                err = m_root.GenerateXml(writer);

                writer.WriteEndElement();
            }
            return err;
        }

        /// <summary>
        /// Loads, validates, then rebuilds the dictionary. Exceptions thrown by doc.Load on
        /// malformed input are not caught here. Children of the root are dispatched by name, and
        /// unknown elements are ignored.
        /// </summary>
        public static CyRsltOrErr<CyReferencePathDict> ParseFromXml(StreamReader dst)
        {
            CyErr err = CyErr.Ok;
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external entities or DTDs referenced by the
            // input.
            doc.XmlResolver = null;
            doc.Load(dst);
            doc.Schemas.Add(NAMESPACE_URI, Path.Combine(CyApp.Current.InstallLocation, SCHEMA));
            // The callback ignores severity, so a warning fails the parse just as an error does.
            doc.Validate((s, e) => { err = new CyErr("XML validation failed"); return; });
            if (err.IsOk)
            {
                XmlNode node = doc.SelectSingleNode(XML_ROOT);
                CyPathFolder resultRoot = null;
                SortedSet<Tuple<string, CyBuildType>> includePaths = new SortedSet<Tuple<string, CyBuildType>>();
                SortedSet<string> defines = new SortedSet<string>();
                if (node is XmlElement)
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name == XML_INCLUDE_DIRS)
                        {
                            foreach (XmlNode dirNode in childNode.ChildNodes)
                            {
                                if (dirNode.Name == XML_INCLUDE_DIR)
                                {
                                    string path = dirNode.Attributes[CyReferencePathDict.FILE_ATTR_NAME].Value;
                                    var result = CyBuildType.Parse(dirNode.Attributes[CyReferencePathDict.FILE_ATTR_BUILD_TYPE].Value);
                                    if (result.IsOk)
                                    {
                                        includePaths.Add(Tuple.Create(path, result.Value));
                                    }
                                    else
                                    {
                                        // Parsing goes on after a bad build type, so a later
                                        // failure overwrites this error; any error fails the whole
                                        // result at the end.
                                        err = result.Error;
                                    }
                                }
                            }
                        }
                        else if (childNode.Name == XML_ADDL_DEFINES)
                        {
                            foreach (XmlNode defineNode in childNode.ChildNodes)
                            {
                                if (defineNode.Name == XML_ADDL_DEFINE)
                                {
                                    defines.Add(defineNode.InnerText);
                                }
                            }
                        }
                        else if (childNode.Name == FOLDER_ELEMENT)
                        {
                            var result = CyPathFolder.ParseFromXml(childNode as XmlElement);
                            if (result.IsOk)
                            {
                                // If there are several folder elements, the last one that parses
                                // becomes the root.
                                resultRoot = result.Value;
                            }
                            else
                            {
                                err = result.Error;
                            }
                        }
                    }
                    // Parts collected before a failure are thrown away; only the error is
                    // returned.
                    return (err.IsOk) 
                               ? new CyRsltOrErr<CyReferencePathDict>(new CyReferencePathDict(resultRoot, includePaths, defines))
                               : new CyRsltOrErr<CyReferencePathDict>(err);
                }
                else
                {
                    return new CyRsltOrErr<CyReferencePathDict>(new CyErr(@"Invalid XML format"));
                }
            }
            else
            {
                return new CyRsltOrErr<CyReferencePathDict>(err);
            }
        }
    }

    /// <summary>
    /// Meant to hold the file name, physical path, build type, and whether this file is to be copied locally
    /// </summary>
    [DebuggerDisplay("FileName={FileName}")]
    public class CyPathFile
    {
        /// <summary>
        /// Plain immutable record of one file's attributes, compared by reference because it
        /// defines no equality.
        /// </summary>
        public readonly string FileName;
        public readonly string PhysicalFilePath;
        public readonly CyBuildType BuildType;
        public readonly bool CopyLocal;
        public readonly bool IsConfig;

        internal CyPathFile(string fileName, string physicalFilePath, CyBuildType buildType, bool copyLocal, bool isConfig = false)
        {
            FileName = fileName;
            PhysicalFilePath = physicalFilePath;
            BuildType = buildType;
            CopyLocal = copyLocal;
            IsConfig = isConfig;
        }

        /// <summary>
        /// Booleans are written with bool.ToString as "True" or "False", which bool.TryParse
        /// accepts again when reading.
        /// </summary>
        internal CyErr GenerateXml(XmlWriter writer)
        {
            try
            {
                writer.WriteStartElement(CyReferencePathDict.FILE_ELEMENT);
                writer.WriteAttributeString(CyReferencePathDict.FILE_ATTR_NAME, FileName);
                writer.WriteAttributeString(CyReferencePathDict.FILE_ATTR_PHYSICAL_PATH, PhysicalFilePath);
                writer.WriteAttributeString(CyReferencePathDict.FILE_ATTR_BUILD_TYPE, BuildType.ToString());
                writer.WriteAttributeString(CyReferencePathDict.FILE_ATTR_COPY_LOCAL, CopyLocal.ToString());
                writer.WriteAttributeString(CyReferencePathDict.FILE_ATTR_IS_TEMPLATE, IsConfig.ToString());
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so all five attributes
        /// must be present and non-empty. Every failure, including a bad build type, is reported as
        /// the same generic format error.
        /// </summary>
        internal static CyRsltOrErr<CyPathFile> ParseFromXml(XmlElement fileElement)
        {
            var name = fileElement.GetAttribute(CyReferencePathDict.FILE_ATTR_NAME);
            var physicalPath = fileElement.GetAttribute(CyReferencePathDict.FILE_ATTR_PHYSICAL_PATH);
            var buildTypeStr = fileElement.GetAttribute(CyReferencePathDict.FILE_ATTR_BUILD_TYPE);
            var copyLocalStr = fileElement.GetAttribute(CyReferencePathDict.FILE_ATTR_COPY_LOCAL);
            var isConfigStr = fileElement.GetAttribute(CyReferencePathDict.FILE_ATTR_IS_TEMPLATE);

            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(physicalPath)
                || string.IsNullOrEmpty(buildTypeStr) || string.IsNullOrEmpty(copyLocalStr)
                || string.IsNullOrEmpty(isConfigStr))
            {
                return new CyRsltOrErr<CyPathFile>(new CyErr("Invalid XML format"));
            }

            bool copyLocal;
            // Given a value because the short-circuit || may skip the second TryParse, and the
            // compiler needs the variable definitely assigned.
            bool isConfig = false;
            if (!bool.TryParse(copyLocalStr, out copyLocal) || !bool.TryParse(isConfigStr, out isConfig))
            {
                return new CyRsltOrErr<CyPathFile>(new CyErr("Invalid XML format"));
            }

            var buildTypeResult = CyBuildType.Parse(buildTypeStr);
            if (!buildTypeResult.IsOk)
            {
                return new CyRsltOrErr<CyPathFile>(new CyErr("Invalid XML format"));
            }

            return new CyRsltOrErr<CyPathFile>(new CyPathFile(name, physicalPath, buildTypeResult.Value, copyLocal, isConfig));
        }
    }
}
