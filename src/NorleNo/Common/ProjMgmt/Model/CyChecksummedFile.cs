using NorleNo.Common.Base;

using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.Model
{
  /// <summary>
  /// Data about a file to be involved in the code sharing flow. Includes filename and checksum to determine if changed.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("FileName={FileName}, Checksum={Checksum}")]
  public class CyChecksummedFile
  {
    /// <summary>
    /// XML tag for the root element of the checksum file.
    /// </summary>
    private const string XML_ROOT_ELEMENT = "ChecksummedFile";

    /// <summary>
    /// XML tag for the file name element.
    /// </summary>
    private const string XML_FILE_ELEMENT = "FileName";

    /// <summary>
    /// XML attribute for the local name of the file (0byte file if absent).
    /// </summary>
    internal const string XML_LOCAL_FILENAME_ATTRIBUTE = "LocalFileName";

    /// <summary>
    /// XML tag for the checksum element.
    /// </summary>
    private const string XML_CHECKSUM_ELEMENT = "Checksum";

    /// <summary>
    /// The name of the file (for linkers and in the archive).
    /// </summary>
    public readonly string FileName;

    /// <summary>
    /// The name of the file relative to the library for header files.
    /// </summary>
    public readonly string LocalFileName;

    /// <summary>
    /// The MD5 checksum of the file.
    /// </summary>
    public readonly string Checksum;

    /// <summary>
    /// The stream is read from its current position to the end, so callers should pass a freshly
    /// opened stream. A null localFileName falls back to fileName.
    /// </summary>
    public CyChecksummedFile(FileStream file, string fileName, string localFileName = null)
    {
      this.FileName = fileName;
      this.Checksum = ComputeChecksum(file);
      this.LocalFileName = localFileName ?? fileName;
    }

    /// <summary>
    /// Used only when loading from XML, where the checksum is taken as stored rather than computed.
    /// </summary>
    private CyChecksummedFile(string fileName, string checksum, string localFileName)
    {
      this.FileName = fileName;
      this.Checksum = checksum;
      this.LocalFileName = localFileName;
    }

    /// <summary>
    /// Store the archive to an XML file.
    /// </summary>
    /// <param name="writer">the XML destination</param>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement(XML_ROOT_ELEMENT);
      // The local name is written as a child element even though its constant is named as an
      // attribute; Create reads it back the same way.
      writer.WriteElementString(XML_LOCAL_FILENAME_ATTRIBUTE, this.LocalFileName);
      writer.WriteElementString(XML_FILE_ELEMENT, this.FileName);
      writer.WriteElementString(XML_CHECKSUM_ELEMENT, this.Checksum);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Create an archive from an XML document.
    /// </summary>
    /// <param name="rootNode">the document's root node</param>
    /// <returns>the archive</returns>
    internal static CyRsltOrErr<CyChecksummedFile> Create(XmlNode rootNode)
    {
      try
      {
        // Rejecting other element names makes unexpected children in an archive group fail the
        // load instead of being skipped.
        if(rootNode.Name != XML_ROOT_ELEMENT)
        {
          return new CyRsltOrErr<CyChecksummedFile>(new CyErr("Unexpected root node " + rootNode.Name));
        }
        var name = rootNode.SelectSingleNode(XML_FILE_ELEMENT).InnerText;
        var local = rootNode.SelectSingleNode(XML_LOCAL_FILENAME_ATTRIBUTE)?.InnerText ?? name;
        var checksum = rootNode.SelectSingleNode(XML_CHECKSUM_ELEMENT).InnerText;
        return new CyRsltOrErr<CyChecksummedFile>(new CyChecksummedFile(name, checksum, local));
      }
      catch (Exception e)
      {
        return new CyRsltOrErr<CyChecksummedFile>(e);
      }
    }

    /// <summary>
    /// Computes the checksum of a file.
    /// </summary>
    /// <param name="input">the file</param>
    /// <returns>the hex string of the checksum</returns>
    private string ComputeChecksum(Stream input)
    {
      using (var hash = new MD5CryptoServiceProvider())
      {
        var bytes = hash.ComputeHash(input);

        // This gives 32 uppercase hex characters for the 16-byte MD5 hash, with the separating
        // dashes removed.
        return BitConverter.ToString(bytes).Replace("-", String.Empty);
      }
    }

    /// <summary>
    /// Determines if a file is the same as this one or if it has been modified.
    /// </summary>
    /// <param name="otherFile">the file to check against</param>
    /// <returns>true if the file has the same checksum</returns>
    public bool ChecksumsMatch(FileStream otherFile)
    {
      // This reads the other stream to its end, so a second comparison needs the stream reset
      // first.
      var otherChecksum = ComputeChecksum(otherFile);
      return this.Checksum == otherChecksum;
    }


    public override bool Equals(object obj)
    {
      var other = obj as CyChecksummedFile;
      // The checksum comparison ignores case while FileName must match exactly. LocalFileName is
      // left out, so files differing only in local name count as equal.
      return other != null && (other.Checksum.Equals(this.Checksum, StringComparison.InvariantCultureIgnoreCase) && 
       other.FileName == this.FileName);
    }

    public override int GetHashCode()
    {
      // Checksum.GetHashCode is case-sensitive while Equals ignores case, so this stays consistent
      // only while checksums are produced in one case, as ComputeChecksum does.
      return this.Checksum.GetHashCode() ^ this.FileName.GetHashCode();
    }
  }
}
