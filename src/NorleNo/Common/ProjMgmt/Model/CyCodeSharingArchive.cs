using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.Model
{
  /// <summary>
  /// Metadata about customization points that should be exported to or imported from other components on the schematic
  /// sheet.
  /// </summary>
  public class CyCodeSharingArchive
  {
    /// <summary>
    /// XML tag for the root element of the code sharing archive.
    /// </summary>
    private const string XML_ROOT_ELEMENT = "CodeSharingArchive";

    /// <summary>
    /// XML tag for the element containing the instance name.
    /// </summary>
    private const string XML_INST_NAME_ELEMENT = "InstHierName";

    /// <summary>
    /// XML tag for the element containing the component name.
    /// </summary>
    private const string XML_COMP_NAME_ELEMENT = "ComponentName";

    /// <summary>
    /// XML tag for the group of elements containing file names, checksums, and whether they need to be linked.
    /// </summary>
    private const string XML_HEADER_GROUP_ELEMENT = "HeaderFiles";

    /// <summary>
    /// XML tag for the group of elements containing file names that also provide identifications.
    /// </summary>
    private const string XML_LIBRARY_GROUP_ELEMENT = "StaticLibraries";

    /// <summary>
    /// XML attribute tag for the build type.
    /// </summary>
    private const string XML_BUILD_TYPE_ATTRIBUTE = "BuildType";

    /// <summary>
    /// XML tag for the group of element containing symbols.
    /// </summary>
    private const string XML_SYMBOL_GROUP_ELEMENT = "Symbols";

    /// <summary>
    /// XML tag for an element containing a symbol.
    /// </summary>
    private const string XML_SYMBOL_ELEMENT = "Symbol";

    /// <summary>
    /// XML tag for the group of element containing renamed symbols.
    /// </summary>
    private const string XML_RENAME_GROUP_ELEMENT = "Renames";

    /// <summary>
    /// XML tag for an element containing a renamed symbol. Contains 1 NewName element and 1 OldName element.
    /// </summary>
    private const string XML_RENAME_ELEMENT = "Rename";

    /// <summary>
    /// XML tag for the old name element in the rename element.
    /// </summary>
    private const string XML_OLDNAME_ELEMENT = "OldName";

    /// <summary>
    /// XML tag for the new name element in the rename element.
    /// </summary>
    private const string XML_NEWNAME_ELEMENT = "NewName";

    /// <summary>
    /// The header files exported by a component and whether they require linking.
    /// </summary>
    public ISet<CyChecksummedFile> HeaderFiles;

    /// <summary>
    /// The static libraries exported by a component.
    /// </summary>
    public IDictionary<CyBuildType, ISet<CyChecksummedFile>> StaticLibraries;

    /// <summary>
    /// The symbols exported by a component that must exist.
    /// </summary>
    public IDictionary<CyBuildType, ISet<string>> Symbols;

    /// <summary>
    /// The renamed symbols and their old names.
    /// </summary>
    public IDictionary<CyBuildType, IDictionary<string, string>> RenamedSymbols;

    /// <summary>
    /// The instance name.
    /// </summary>
    public string InstHierName;

    /// <summary>
    /// The component name.
    /// </summary>
    public string ComponentName;

    /// <summary>
    /// Only the two names are set here; callers must fill the four collections, since methods such
    /// as WriteXml and ProvidesImportFor enumerate them without null checks.
    /// </summary>
    private CyCodeSharingArchive(string instHierName, string componentName)
    {
      this.InstHierName = instHierName;
      this.ComponentName = componentName;
    }

    /// <summary>
    /// Create an archive of code sharing information by reading the component's customizer.
    /// </summary>
    /// <param name="hierName">the name of the instance on the sheet</param>
    /// <param name="master">the component</param>
    /// <param name="apiPrefix">the instance name transformed into a valid prefix </param>
    /// <param name="custom">the component's code sharing customizer</param>
    /// <param name="query">the schematic instance</param>
    /// <returns>the archive of code sharing information or the error that occurred</returns>
    public static CyRsltOrErr<CyCodeSharingArchive> Create(string hierName, CyComponentMaster master, string apiPrefix,
                                                           ILanmeFenCodeCustomizer_v1 custom, ICyInstQuery_v1 query)
    {
      CyCodeSharingArchive ret = new CyCodeSharingArchive(hierName, master.Component.ComponentName);
      CyCodeSharingMode_v1 mode;
      custom.GetCodeSharingMode(query, out mode);

      // The out parameters write straight into the new archive's fields, so even on failure they
      // hold whatever was collected before the error, but that archive is then discarded.
      var err = ExtractCustomizerInformation(custom, query, master, hierName, apiPrefix, out ret.HeaderFiles,
                                             out ret.StaticLibraries, out ret.Symbols, out ret.RenamedSymbols);

      // Only the extraction result decides success; the code sharing mode read just above never
      // affects what is returned.
      return err.IsOk
               ? new CyRsltOrErr<CyCodeSharingArchive>(ret)
               : new CyRsltOrErr<CyCodeSharingArchive>(new CyErr(err.Message));
    }

    /// <summary>
    /// Create a code sharing archive from an XML file.
    /// </summary>
    /// <param name="doc">the XML file</param>
    /// <returns>the code sharing archive or the error that occurred</returns>
    internal static CyRsltOrErr<CyCodeSharingArchive> Create(XmlDocument doc)
    {
      try
      {
        // Any missing element makes the chained InnerText throw; the catch at the end turns that
        // into an error result rather than letting it escape.
        var codeSharingArchive = doc.SelectSingleNode(XML_ROOT_ELEMENT);

        // Read in the component name
        var componentName = codeSharingArchive.SelectSingleNode(XML_COMP_NAME_ELEMENT).InnerText;

        // Read in the instance name
        var instHierName = codeSharingArchive.SelectSingleNode(XML_INST_NAME_ELEMENT).InnerText;

        // Read in the list of header files
        var headerFiles = new HashSet<CyChecksummedFile>();
        var headerGroup = codeSharingArchive.SelectSingleNode(XML_HEADER_GROUP_ELEMENT);
        // Every child of the header group must be a checksummed file element; the first one that
        // fails to parse aborts the whole load with its error.
        foreach (var headerFile in headerGroup.ChildNodes.OfType<XmlNode>())
        {
          var result = CyChecksummedFile.Create(headerFile);
          if (result.IsOk)
          {
            headerFiles.Add(result.Value);
          }
          else
          {
            return new CyRsltOrErr<CyCodeSharingArchive>(result.Error);
          }
        }

        // Read in the list of static libraries per build type
        var comparer = new CyCodeShareBuildTypeComparer();
        // The comparer makes build types equal when they share file type and the same toolchain,
        // processor and configuration sets in any order, so lookups match build types parsed from
        // different strings.
        var staticLibraries = new Dictionary<CyBuildType, ISet<CyChecksummedFile>>(comparer);
        // One library group element exists per build type. Two groups whose build types compare
        // equal make Add throw, and the catch reports that as the load error.
        foreach (var staticLibGroup in codeSharingArchive.SelectNodes(XML_LIBRARY_GROUP_ELEMENT).OfType<XmlNode>())
        {
          // A group without the BuildType attribute throws here and fails the load; only the
          // attribute's text goes through ParseWithDefault.
          var buildTypeAttr = staticLibGroup.Attributes[XML_BUILD_TYPE_ATTRIBUTE].Value;
          var buildType = CyBuildType.ParseWithDefault(buildTypeAttr);

          var libFiles = new HashSet<CyChecksummedFile>();
          foreach (var staticLib in staticLibGroup.ChildNodes.OfType<XmlNode>())
          {
            var result = CyChecksummedFile.Create(staticLib);
            if (result.IsOk)
            {
              libFiles.Add(result.Value);
            }
            else
            {
              return new CyRsltOrErr<CyCodeSharingArchive>(result.Error);
            }
          }
          staticLibraries.Add(buildType, libFiles);
        }

        // Read in the list of symbols per build type
        var symbols = new Dictionary<CyBuildType, ISet<string>>(comparer);
        foreach (var symbolSetGroup in codeSharingArchive.SelectNodes(XML_SYMBOL_GROUP_ELEMENT).OfType<XmlNode>())
        {
          var buildTypeAttr = symbolSetGroup.Attributes[XML_BUILD_TYPE_ATTRIBUTE].Value;
          var buildType = CyBuildType.ParseWithDefault(buildTypeAttr);

          var fileSymbols = new HashSet<string>();
          // Only child elements named Symbol are read; other children of the group are skipped
          // without error.
          foreach (XmlNode node in symbolSetGroup.SelectNodes(XML_SYMBOL_ELEMENT))
          {
            fileSymbols.Add(node.InnerText);
          }

          symbols.Add(buildType, fileSymbols);
        }

        // Read in the list of renamed symbols and their old names per build type
        var renamedSymbols = new Dictionary<CyBuildType, IDictionary<string, string>>(comparer);
        foreach (var renamedSymbolGroup in codeSharingArchive.SelectNodes(XML_RENAME_GROUP_ELEMENT).OfType<XmlNode>())
        {
          var buildTypeAttr = renamedSymbolGroup.Attributes[XML_BUILD_TYPE_ATTRIBUTE].Value;
          var buildType = CyBuildType.ParseWithDefault(buildTypeAttr);

          var fileRenamedSymbols = new Dictionary<string, string>();
          foreach (XmlNode node in renamedSymbolGroup.SelectNodes(XML_RENAME_ELEMENT))
          {
            var newNameNode = node.SelectSingleNode(XML_NEWNAME_ELEMENT);
            var newName = newNameNode.InnerText;

            var oldNameNode = node.SelectSingleNode(XML_OLDNAME_ELEMENT);
            var oldName = oldNameNode.InnerText;

            // Keys are the new names, so a repeated new name keeps the last old name read instead
            // of throwing.
            fileRenamedSymbols[newName] = oldName;
          }

          renamedSymbols.Add(buildType, fileRenamedSymbols);
        }

        var archive = new CyCodeSharingArchive(instHierName, componentName)
        {
          StaticLibraries = staticLibraries,
          Symbols = symbols,
          HeaderFiles = headerFiles,
          RenamedSymbols = renamedSymbols
        };
        return new CyRsltOrErr<CyCodeSharingArchive>(archive);
      }
      catch (Exception e)
      {
        // Any exception, such as a missing node or a duplicate build type, becomes an error
        // result, so callers only need to check IsOk.
        return new CyRsltOrErr<CyCodeSharingArchive>(e);
      }
    }

    /// <summary>
    /// Determine if the provided code sharing archive provides everything that this archive requires.
    /// </summary>
    /// <param name="importing">the archive to check against this archive</param>
    /// <returns>true if archive provides all artifacts required by the provided one</returns>
    public bool ProvidesImportFor(CyCodeSharingArchive importing)
    {
      // Header sets compare by CyChecksummedFile equality (file name plus checksum), so a header
      // with the same name but changed contents does not count as provided.
      var imports = importing.HeaderFiles.IsSubsetOf(this.HeaderFiles);
      foreach (var staticLib in importing.StaticLibraries)
      {
        var files = staticLib.Value;
        ISet<CyChecksummedFile> libFiles;
        // A build type the importer needs but this archive lacks fails the check, even when the
        // importer's file set for it is empty. Lookup goes through the order-insensitive comparer.
        imports &= this.StaticLibraries.TryGetValue(staticLib.Key, out libFiles) && files.IsSubsetOf(libFiles);
      }

      // Symbols follow the same rule as libraries: each required build type must exist here and
      // hold a superset of the required names.
      foreach (var classifiedSymbol in importing.Symbols)
      {
        var symbols = classifiedSymbol.Value;
        ISet<string> fileSymbols;
        imports &= this.Symbols.TryGetValue(classifiedSymbol.Key, out fileSymbols) &&
                   symbols.IsSubsetOf(fileSymbols);
      }
      //renamed symbols are not import-checked (A and B can have the same symbol with different name, valid if they use different builds)
      return imports;
    }

    /// <summary>
    /// Extract the component's contributions to the code sharing system from the customizer.
    /// </summary>
    /// <param name="custom">the components code sharing customizer</param>
    /// <param name="query">the schematic instance</param>
    /// <param name="master">the component</param>
    /// <param name="instName">the instance name</param>
    /// <param name="apiPrefix">the instance name transformed into a valid prefix</param>
    /// <param name="headers">[out] the header files</param>
    /// <param name="staticLibraries">[out] the static libraries</param>
    /// <param name="symbols">[out] the symbols</param>
    /// <param name="renamedSymbols">[out] the renamed symbols</param>
    /// <returns>the result of the extraction</returns>
    private static CyCustErr ExtractCustomizerInformation(ILanmeFenCodeCustomizer_v1 custom, ICyInstQuery_v1 query,
                                                          CyComponentMaster master, string instName, string apiPrefix,
                                                          out ISet<CyChecksummedFile> headers,
                                                          out IDictionary<CyBuildType, ISet<CyChecksummedFile>>
                                                            staticLibraries,
                                                          out IDictionary<CyBuildType, ISet<string>> symbols,
                                                          out IDictionary<CyBuildType, IDictionary<string, string>>
                                                            renamedSymbols)
    {
      // All four outputs are created before the try, so the out parameters are assigned even when
      // an error causes an early return.
      var comparer = new CyCodeShareBuildTypeComparer();
      headers = new HashSet<CyChecksummedFile>();
      staticLibraries = new Dictionary<CyBuildType, ISet<CyChecksummedFile>>(comparer);
      symbols = new Dictionary<CyBuildType, ISet<string>>(comparer);
      renamedSymbols = new Dictionary<CyBuildType, IDictionary<string, string>>(comparer);
      try
      {
        //get header files
        IEnumerable<string> headerFiles;
        var err = custom.GetSharedHeaders(query, out headerFiles);
        if (err.IsNotOk)
        {
          return err;
        }
        foreach (var headerFile in headerFiles)
        {
          // Each header is hashed at its generated path for this instance, but the archive records
          // the name the customizer gave as FileName and the generated path as LocalFileName.
          var fileName = CyComponentMaster.GetGenFileName(headerFile, instName, apiPrefix);
          // A header that is missing on disk throws here; the catch below turns that into the
          // returned error.
          using (FileStream input = new FileStream(fileName, FileMode.Open, FileAccess.Read))
          {
            headers.Add(new CyChecksummedFile(input, headerFile, fileName));
          }
        }

        // Get the list of library files. Use the translator to get the full path names
        IEnumerable<KeyValuePair<string, CyCustBuildTypeEnum>> libFiles;
        err = custom.GetSharedLibraries(query, out libFiles);
        if (err.IsNotOk)
        {
          return err;
        }
        foreach (var library in libFiles)
        {
          var fileName = library.Key;
          // Build types are found by converting the customizer's enum to its name and parsing
          // that, so the enum names must stay parseable by CyBuildType.
          var buildTypeStr = library.Value.ToString();
          var buildType = CyBuildType.ParseWithDefault(buildTypeStr);
          var fullPath = master.GetLibraryPath(fileName);
          // This set is filled but never stored; libraries reach the result only through AddToList
          // into staticLibraries.
          var files = new HashSet<CyChecksummedFile>();
          using (FileStream input = new FileStream(fullPath.ToString(), FileMode.Open, FileAccess.Read))
          {
            // Libraries are stored with a null local name, which the constructor replaces with
            // fileName.
            var file = new CyChecksummedFile(input, fileName, null);
            files.Add(file);
            staticLibraries.AddToList(buildType, file, () => new HashSet<CyChecksummedFile>());
          }
        }

        // Get the list of required symbols
        IEnumerable<KeyValuePair<string, CyCustBuildTypeEnum>> fileSymbols;
        err = custom.GetSharedSymbols(query, out fileSymbols);
        if (err.IsNotOk)
        {
          return err;
        }
        foreach (var symbol in fileSymbols)
        {
          var symbolName = symbol.Key;
          var typeStr = symbol.Value.ToString();
          var buildType = CyBuildType.ParseWithDefault(typeStr);
          symbols.AddToList(buildType, symbolName, () => new HashSet<string>());
        }

        // Renaming is optional: only customizers that also implement the rename interface
        // contribute renamed symbols, and otherwise the dictionary stays empty.
        var renameCustom = custom as ILanmeFenRenameCodeCustomizer_v1;
        if (renameCustom != null)
        {
          // Get the list of renamed symbols
          IEnumerable<KeyValuePair<string, KeyValuePair<string, CyCustBuildTypeEnum>>> renameFileSymbols;
          err = renameCustom.GetRenameSymbols(query, out renameFileSymbols);
          if (err.IsNotOk)
          {
            return err;
          }
          foreach (var symbol in renameFileSymbols)
          {
            var newSymbol = symbol.Key;
            var oldSymbol = symbol.Value.Key;
            var typeEnum = symbol.Value.Value;
            var type = typeEnum.ToString();
            var buildType = CyBuildType.ParseWithDefault(type);
            // The pair is built as (old, new), while reading XML stores new name to old name and
            // GetLinkingName looks up by key.
            renamedSymbols.AddToList(buildType, new KeyValuePair<string, string>(oldSymbol, newSymbol), () => new Dictionary<string, string>());
          }
        }
      }
      catch (Exception e)
      {
        // Customizer and file exceptions are returned as an error, not thrown, matching how the
        // customizer calls themselves report failures.
        return new CyCustErr(e);
      }
      return CyCustErr.OK;
    }

    /// <summary>
    /// Retrieves the name that 'buildType' should use when looking for a symbol called 'codeSharingName'. If there are multiple possibilities,
    /// or if the symbol with 'codeSharingName' has been provided by another component instead of the supplier, this symbol will
    /// not have been renamed and will return the name provided by 'codeSharingName'. 
    /// </summary>
    /// <param name="buildType">The configuration of the code which wants to use this symbol</param>
    /// <param name="codeSharingName">The codeSharingName for this symbol</param>
    /// <returns>The linking name it should use when looking for a symbol</returns>
    public string GetLinkingName(CyBuildType buildType, string codeSharingName)
    {
      IDictionary<string, string> renames;
      // Lookup uses the build-type comparer, so only file type, toolchains, processors and
      // configurations decide which rename table applies.
      if (RenamedSymbols.TryGetValue(buildType, out renames))
      {
        if(renames.ContainsKey(codeSharingName))
        {
          return renames[codeSharingName];
        }
      } 
      // With no rename table for the build type, or no entry for the name, the name is returned
      // unchanged.
      return codeSharingName;
    }

    /// <summary>
    /// The build types should be considered equal even if the lists are in different orders. 
    /// </summary>
    private class CyCodeShareBuildTypeComparer : IEqualityComparer<CyBuildType>
    {
      #region IEqualityComparer<CyBuildType> Members

      /// <summary>
      /// Determines whether two build types are equal.
      /// </summary>
      /// <param name="x">the first type</param>
      /// <param name="y">the second type</param>
      /// <returns>true if they're the same</returns>
      /// <remarks>We're ignoring the bitness for code sharing. If we make this more specific later, we need to update HashCode as well.</remarks>
      public bool Equals(CyBuildType x, CyBuildType y)
      {
        // Equals and GetHashCode must check the same fields; adding a field to one but not the
        // other breaks dictionary lookups.
        return x.FileType == y.FileType && SetEqual(x.Toolchains, y.Toolchains) &&
               SetEqual(x.Processors, y.Processors) && SetEqual(x.Configurations, y.Configurations);
      }

      /// <summary>
      /// Get the hash code of the build type.
      /// </summary>
      /// <param name="obj">the type</param>
      /// <returns>the hash</returns>
      /// <remarks>We're ignoring the bitness for code sharing. If we make this more specific later, we need to update Equals as well.</remarks>
      public int GetHashCode(CyBuildType obj)
      {
        // XOR of order-independent set hashes keeps equal build types hashing equal whatever the
        // order of their lists.
        return obj.FileType.GetHashCode() ^ GetSetHashCode(obj.Toolchains)
               ^ GetSetHashCode(obj.Processors) ^ GetSetHashCode(obj.Configurations);
      }

      /// <summary>
      /// Helper method to obtain the hash for a list of hash-able items (order-independent computation).
      /// </summary>
      /// <typeparam name="T">the type of the item</typeparam>
      /// <param name="set">the list of them</param>
      /// <returns>the hash code fromthe items</returns>
      private static int GetSetHashCode<T>(IEnumerable<T> set)
      {
        // XOR means duplicates cancel in pairs, e.g. {a, a} hashes like an empty list. That is
        // acceptable because equal sets still hash equal, and collisions only cost speed.
        return set != null
                 ? set.Aggregate(0, (acc, x) => acc ^ x.GetHashCode())
                 : 0;
      }

      /// <summary>
      /// Helper method to determine if two lists have the same items (order-independent equal).
      /// </summary>
      /// <typeparam name="T">the type of the items</typeparam>
      /// <param name="x">the first list</param>
      /// <param name="y">the second list</param>
      /// <returns>true if they are the same set of items</returns>
      private static bool SetEqual<T>(IEnumerable<T> x, IEnumerable<T> y)
      {
        // Two nulls count as equal, and null never equals a non-null list. Comparison is by
        // containment, so duplicates and order are ignored, e.g. [a, a, b] equals [b, a].
        return  (x == null ^ y == null) 
            ? false 
            : (x == null && y == null) 
              || x.All(e => y.Contains(e)) && y.All(e => x.Contains(e));
      }

      #endregion
    }

    /// <summary>
    /// Store this code sharing archive as an XML file.
    /// </summary>
    /// <param name="writer">the XML destination</param>
    public void WriteXml(XmlWriter writer)
    {
      // the root element
      writer.WriteStartElement(XML_ROOT_ELEMENT);

      // write the instance name
      writer.WriteElementString(XML_INST_NAME_ELEMENT, this.InstHierName);

      // write the component name
      writer.WriteElementString(XML_COMP_NAME_ELEMENT, this.ComponentName);

      // write the header files
      writer.WriteStartElement(XML_HEADER_GROUP_ELEMENT);
      // Write order (instance name first) differs from read order, which is fine because reading
      // selects elements by name.
      foreach (CyChecksummedFile header in this.HeaderFiles)
      {
        header.WriteXml(writer);
      }
      writer.WriteEndElement();

      // write the library files
      foreach (var libFiles in this.StaticLibraries)
      {
        var buildType = libFiles.Key;
        var libs = libFiles.Value;
        writer.WriteStartElement(XML_LIBRARY_GROUP_ELEMENT);
        writer.WriteAttributeString(XML_BUILD_TYPE_ATTRIBUTE, buildType.ToString());
        foreach (var lib in libs)
        {
          lib.WriteXml(writer);
        }
        writer.WriteEndElement();
      }

      // write the defined symbols
      foreach (var symSet in this.Symbols)
      {
        var buildType = symSet.Key;
        var fileSyms = symSet.Value;
        writer.WriteStartElement(XML_SYMBOL_GROUP_ELEMENT);
        writer.WriteAttributeString(XML_BUILD_TYPE_ATTRIBUTE, buildType.ToString());
        foreach (var sym in fileSyms)
        {
          writer.WriteElementString(XML_SYMBOL_ELEMENT, sym);
        }
        writer.WriteEndElement();
      }

      //write renamed symbols
      foreach (var symSet in this.RenamedSymbols)
      {
        var buildType = symSet.Key;
        var symDict = symSet.Value;
        writer.WriteStartElement(XML_RENAME_GROUP_ELEMENT);
        writer.WriteAttributeString(XML_BUILD_TYPE_ATTRIBUTE, buildType.ToString());
        foreach (var sym in symDict)
        {
          // NewName is written before OldName inside each Rename; the loader finds both by name,
          // so their order does not matter when reading.
          writer.WriteStartElement(XML_RENAME_ELEMENT);
          writer.WriteStartElement(XML_NEWNAME_ELEMENT);
          writer.WriteValue(sym.Key);
          writer.WriteEndElement();
          writer.WriteStartElement(XML_OLDNAME_ELEMENT);
          writer.WriteValue(sym.Value);
          writer.WriteEndElement();
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
      // the end of the archive
      writer.WriteEndElement();
    }
  }
}
