/*
 * Models a project of the Gpif2Designer generated library type, extending the Gpif2 executable
 * model with one constraint file and a list of documentation items. Init gathers the matching
 * processing units and view collections from the current app's data repository into the buildable
 * and loadable lists, then orders the buildables. ReadXml lets the base class read its own
 * subtree, then parses the version 1 ConstraintFile and Documentation sections; WriteXml emits the
 * same layout. Items read back are kept both in the shared miscellaneous item list and in this
 * class's own fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using CalreVia.Common.CommonLibrary;

namespace CalreVia.Common.PrjMgmt.Model
{
	[CyTypeMapper]
	[System.Runtime.InteropServices.Guid("7d237b05-d944-11da-aaba-00164119d63b")]
	public class CyPrjMgmtGpif2Libexe : CyPrjMgmtGpif2exe
	{
		/// <summary>
		/// The single constraint file read from ConstraintFile; WriteXml uses its members
		/// unconditionally, so it must be set before writing.
		/// </summary>
		CyPrjMgmtItem m_constfile;
		/// <summary>
		/// Documentation items, written back under Documentation; each is also in m_miscprjinitems.
		/// </summary>
		List<CyPrjMgmtItem> m_helpitems;

		public CyPrjMgmtGpif2Libexe()
		{
       		m_type = CyPrjType.Gpif2Designer_Generated_Library;
       		m_helpitems = new List<CyPrjMgmtItem>();
		}
		//The Init process gets all the loadables and buildables from the app's datarepository
		internal override void Init()
		{
			// Clearing first makes a repeated Init rebuild the lists instead of appending to them.
			m_buildablemods.Clear();
			m_loadablemods.Clear();
			foreach (KeyValuePair<string, object> obj in CyApp.GetCurrentApp().DataRepository)
			{
				// A unit is taken only when its ProjectType flags include the whole library flag,
				// so a unit tagged for several project types also matches.
				if (obj.Value is ICyProcessingUnit && (((ICyProcessingUnit)(obj.Value)).ProjectType & CyPrjType.Gpif2Designer_Generated_Library) == CyPrjType.Gpif2Designer_Generated_Library)
				{
					((ICyProcessingUnit)(obj.Value)).Init();
					if (obj.Value is ICyBuildable)
					{
						m_buildablemods.Add((ICyBuildable)obj.Value);
					}
					if (obj.Value is ICyLoadable)
					{
						m_loadablemods.Add((ICyLoadable)obj.Value);
					}
				}
				// View collections are considered only in graphical mode; each matching one
				// replaces the current design views, so the last one found wins.
				if (CyApp.GetCurrentApp().IsGraphical)
				{
					if (obj.Value is ICyViewCollection && (((ICyViewCollection)(obj.Value)).ProjectType & CyPrjType.Gpif2Designer_Generated_Library) == CyPrjType.Gpif2Designer_Generated_Library)
					{
						((ICyViewCollection)(obj.Value)).Init();
						((CyExtendedApp)CyApp.GetCurrentApp()).CurPrjDesignViews = ((ICyViewCollection)(obj.Value)).DesignViews;
						if (obj.Value is ICyLoadable)
						{
							m_loadablemods.Add((ICyLoadable)obj.Value);
						}
					}
				}
			}
			// Sorting after collection fixes the build order whatever order the repository
			// enumerates in.
			m_buildablemods.Sort(CyPrjMgmtProject.CompareByBuildOrder);
		}

		private void DeserializeConstraintFiles(XmlReader reader)
		{
			Type t = typeof(CyPrjMgmtItem);
			object[] atrib = t.GetCustomAttributes(true);
			Guid idguid = new Guid();
			for (int i = 0; i < atrib.Length; i++)
			{
				if (atrib[i].GetType().Equals(typeof(System.Runtime.InteropServices.GuidAttribute)))
				{
					idguid = new Guid(((System.Runtime.InteropServices.GuidAttribute)atrib[i]).Value);
				}
			}

			CyXmlSerializableTools.ReadToContent(reader);
			// Checks the prefix of the item element name; a name shorter than seven characters
			// makes Substring throw before this check.
			string nodename = reader.LocalName.Substring(0, ("CyGuid_").Length);
			if (nodename != "CyGuid_")
			{
				throw new CyXmlUnexpectedNodeType(nodename, "CyGuid_", reader.Depth);
			}
			// The rest of the name is the Guid text; text that is not a Guid makes the Guid
			// constructor throw.
			string nodeguid = reader.LocalName.Replace("CyGuid_", string.Empty);
			Guid childguid = new Guid(nodeguid);
			m_constfile = new CyPrjMgmtItem(reader.GetAttribute(cyprjmgmtresource.NameIdentifier),
												reader.GetAttribute(cyprjmgmtresource.PersistenceIdentifier),
												reader.GetAttribute(cyprjmgmtresource.TargetIdentifier));
			m_miscprjinitems.Add(m_constfile);

			// These reads step over the layout WriteXml writes for an item (its Hidden child and
			// closing tags), leaving the reader after the ConstraintFile section.
			CyXmlSerializableTools.ReadToContent(reader);
			CyXmlSerializableTools.ReadToContent(reader);
			CyXmlSerializableTools.ReadToContent(reader);

		}

		private void DeserializeHelpFiles(XmlReader reader)
		{
			Type t = typeof(CyPrjMgmtItem);
			object[] atrib = t.GetCustomAttributes(true);
			Guid idguid = new Guid();
			Guid childguid = new Guid();
			for (int i = 0; i < atrib.Length; i++)
			{
				if (atrib[i].GetType().Equals(typeof(System.Runtime.InteropServices.GuidAttribute)))
				{
					idguid = new Guid(((System.Runtime.InteropServices.GuidAttribute)atrib[i]).Value);
				}
			}
			// A self-closing Documentation element holds no items, so nothing is read and the
			// caller's next read moves on.
			if (!reader.IsEmptyElement)
			{
				CyXmlSerializableTools.ReadToContent(reader);

				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Documentation"))
				{
					//Found empty Documentation tag, just break here
				}
				else
				{
					// Reads one item per pass; the loop goes on only while the next node is an
					// element and the item just read carried CyPrjMgmtItem's Guid, so an item with
					// another Guid is still added but ends the loop.
					do
					{
						string nodename = reader.LocalName.Substring(0, ("CyGuid_").Length);
						if (nodename != "CyGuid_")
						{
							throw new CyXmlUnexpectedNodeType(nodename, "CyGuid_", reader.Depth);
						}
						string nodeguid = reader.LocalName.Replace("CyGuid_", string.Empty);
						childguid = new Guid(nodeguid);

						CyPrjMgmtItem item = new CyPrjMgmtItem(reader.GetAttribute(cyprjmgmtresource.NameIdentifier),
							reader.GetAttribute(cyprjmgmtresource.PersistenceIdentifier),
							reader.GetAttribute(cyprjmgmtresource.TargetIdentifier));

						m_miscprjinitems.Add(item);
						m_helpitems.Add(item);

						CyXmlSerializableTools.ReadToContent(reader);
						CyXmlSerializableTools.ReadToContent(reader);
						CyXmlSerializableTools.ReadToContent(reader);

					} while (XmlNodeType.Element == reader.NodeType && childguid.Equals(idguid));
				}
			}
		}

		private void DeserializeVersion1Items(XmlReader reader)
		{
			// Moves from the end of the base subtree onto the next section; each section is parsed
			// only when the reader stands on its element.
			CyXmlSerializableTools.ReadToContent(reader);
			if (XmlNodeType.Element == reader.NodeType && reader.Name == "ConstraintFile")
			{
				DeserializeConstraintFiles(reader);
			}
			CyXmlSerializableTools.ReadToContent(reader);
			if (XmlNodeType.Element == reader.NodeType && reader.Name == "Documentation")
			{
				DeserializeHelpFiles(reader);
			}
			// Moves past the Documentation section so ReadXml finds the closing tag of this type's
			// element.
			CyXmlSerializableTools.ReadToContent(reader);
		}

		public override void ReadXml(XmlReader reader)
		{
			int version;
			string fullname;

			//First of all, we want to read past the head
			if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyPrjMgmtGpif2Libexe), out fullname, out version))
			{
				CyXmlSerializableTools.ReadToContent(reader);
				// Reading the base part through a subtree reader keeps the base from consuming
				// this type's own elements; closing it leaves the outer reader on the subtree's
				// end node.
				XmlReader subreader = reader.ReadSubtree();
				base.ReadXml(subreader);
				subreader.Close();

				// Only version 1 is understood; any other version number throws.
				switch (version)
				{
					//Start at 1
					case (1):
						DeserializeVersion1Items(reader);
						break;
					default:
						throw new CyXmlUnknownVersion(typeof(CyPrjMgmtGpif2Libexe).ToString(), version, reader.Depth);
				}
			}

			//At this point reader.NodeType has to be EndElement
			if (XmlNodeType.EndElement != reader.NodeType)
			{
				throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
			}

			// The end tag must also carry the name the start element reported in fullname.
			if (reader.LocalName != fullname)
			{
				throw new CyXmlUnexpectedElement(reader.LocalName, fullname, reader.Depth);
			}
		}

		public override void WriteXml(XmlWriter writer)
		{
			//render in xml all things specific to this type
			Type t = typeof(CyPrjMgmtItem);
			// Item elements are named CyGuid_ plus CyPrjMgmtItem's Guid attribute, the form the
			// deserializers split back apart.
			string header = "CyGuid_";
			object[] atrib = t.GetCustomAttributes(true);
			for (int i = 0; i < atrib.Length; i++)
			{
				if (atrib[i].GetType().Equals(typeof(System.Runtime.InteropServices.GuidAttribute)))
				{
					header += ((System.Runtime.InteropServices.GuidAttribute)atrib[i]).Value;
				}
			}

			// The rest is written inside this type element, which the final WriteEndElement
			// closes.
			CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyPrjMgmtGpif2Libexe), TypeCurrentVersions.CyPrjMgmtGpif2LibexeVersion);

			base.WriteXml(writer);

			//Need to hand write the constraint file...
			writer.WriteStartElement("ConstraintFile");
			writer.WriteStartElement(header);

			writer.WriteAttributeString("type_name", m_constfile.GetType().ToString());
			writer.WriteAttributeString("name", m_constfile.Name);
			writer.WriteAttributeString("persistent", m_constfile.RelativePath);
			writer.WriteAttributeString("target", m_constfile.Target.ToString());
			writer.WriteStartElement("Hidden");
			writer.WriteAttributeString("v", "False");
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndElement();

			//Want to write all the documentation
			writer.WriteStartElement("Documentation");
			foreach (CyPrjMgmtItem dItem in m_helpitems)
			{
				writer.WriteStartElement(header);
				writer.WriteAttributeString("type_name", dItem.GetType().ToString());
				writer.WriteAttributeString("name", dItem.Name);
				writer.WriteAttributeString("persistent", dItem.RelativePath);
				writer.WriteAttributeString("target", dItem.Target.ToString());
				writer.WriteStartElement("Hidden");
				writer.WriteAttributeString("v", "False");
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

	}
}
