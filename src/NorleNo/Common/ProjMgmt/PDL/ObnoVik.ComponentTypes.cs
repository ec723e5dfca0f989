using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml;
using NorleNo.Common.Base;
#if !CY_PRIVONO3
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
#endif

namespace NorleNo.Common.ProjMgmt.PDL
{
	public partial class ObnoVik
	{
		public partial class FamilyType
		{
			internal static FamilyType Parse(XmlElement element)
			{
				DevicePropertiesGroup properties = new DevicePropertiesGroup();
				List<DeviceType> devices = new List<DeviceType>();
				List<SubFamilyType> subFamilies = new List<SubFamilyType>();
				foreach (XmlNode childNode in element.ChildNodes)
				{
					XmlElement childElement = childNode as XmlElement;
					if (childElement != null)
					{
						switch (childElement.Name)
						{
							case ELEMENT_NAME_device:
								devices.Add(DeviceType.Parse(childElement));
								break;

							case ELEMENT_NAME_subFamily:
								subFamilies.Add(SubFamilyType.Parse(childElement));
								break;

							default:
								properties.Parse(childElement);
								break;
						}
					}
				}
				string dFamily = element.Attributes[ATTRIBUTE_Dfamily].Value;
				DeviceVendorEnum dVendor = ConvertStringToDeviceVendorEnum(element.Attributes[ATTRIBUTE_Dvendor].Value);
				return new FamilyType(properties, devices, subFamilies, dFamily, dVendor);
			}

			public void GenerateXml(string elementName, XmlWriter writer)
			{
				writer.WriteStartElement(elementName);
				writer.WriteAttributeString(ATTRIBUTE_Dfamily, DFamily);
				writer.WriteAttributeString(ATTRIBUTE_Dvendor, ConvertDeviceVendorEnumToString(DVendor));
                Properties.GenerateXml(writer);
				foreach (DeviceType device in Devices)
				{
                    device.GenerateXml(ELEMENT_NAME_device, writer);
				}
				foreach (SubFamilyType subFamily in SubFamilies)
				{
                    subFamily.GenerateXml(ELEMENT_NAME_subFamily, writer);
				}
				writer.WriteEndElement();
			}

			public class SubFamilyType
            {
				private const string ELEMENT_NAME_device = "device";
				private const string ATTRIBUTE_DsubFamily = "DsubFamily";
				
				public readonly DevicePropertiesGroup Properties;
				public readonly IList<DeviceType> Devices;
				public readonly string DSubFamily;

				public SubFamilyType(DevicePropertiesGroup properties, IList<DeviceType> devices, string dSubFamily)
				{
					Properties = properties;
					Devices = new ReadOnlyCollection<DeviceType>(devices);
					DSubFamily = dSubFamily;
				}

				internal static SubFamilyType Parse(XmlElement element)
				{
					DevicePropertiesGroup properties = new DevicePropertiesGroup();
					List<DeviceType> devices = new List<DeviceType>();
					foreach (XmlNode childNode in element.ChildNodes)
					{
						XmlElement childElement = childNode as XmlElement;
						if (childElement != null)
						{
							if (ELEMENT_NAME_device == childElement.Name)
							{
								devices.Add(DeviceType.Parse(childElement));
							}
							else
							{
								properties.Parse(childElement);
							}
						}
					}
					string dSubFamily = element.Attributes[ATTRIBUTE_DsubFamily].Value;
					return new SubFamilyType(properties, devices, dSubFamily);
				}

				public void GenerateXml(string elementName, XmlWriter writer)
				{
					writer.WriteStartElement(elementName);
					writer.WriteAttributeString(ATTRIBUTE_DsubFamily, DSubFamily);
					Properties.GenerateXml(writer);
					foreach (DeviceType device in Devices)
					{
						device.GenerateXml(ELEMENT_NAME_device, writer);
					}
					writer.WriteEndElement();
				}
			}
		}

        [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
        public class BundleType
        {
          const string ELEMENT_NAME_description = "description";
          const string ELEMENT_NAME_doc = "doc";
          const string ELEMENT_NAME_component = "component";
          const string ATTRIBUTE_Cbundle = "Cbundle";
          const string ATTRIBUTE_Cvendor = "Cvendor";
          const string ATTRIBUTE_Cclass = "Cclass";
          const string ATTRIBUTE_Cversion = "Cversion";
          const string ATTRIBUTE_generator = "generator";
          const string ATTRIBUTE_isDefaultVariant = "isDefaultVariant";

          public readonly string Description;
          public readonly string Doc;
          public readonly IList<ComponentType> Components;
          public readonly string CBundle;
          public readonly string CVendor;
          public readonly CclassType CClass;
          public readonly ComponentVersionType CVersion;
          public readonly string Generator;
          public readonly bool? IsDefaultVariant;

          public BundleType(string description, string doc, IList<ComponentType> components, string cbundle,
            string cvendor, CclassType cclass, ComponentVersionType cversion, string generator, bool? isDefaultVariant)
          {
            Description = description;
            Doc = doc;
            Components = new ReadOnlyCollection<ComponentType>(components);
            CBundle = cbundle;
            CVendor = cvendor;
            CClass = cclass;
            CVersion = cversion;
            Generator = generator;
            IsDefaultVariant = isDefaultVariant;
          }

          internal static BundleType Parse(XmlElement element)
          {
            string description = null;
            string doc = null;
            var components = new List<ComponentType>();
            foreach (XmlNode childNode in element.ChildNodes)
            {
              var childElement = childNode as XmlElement;
              if (childElement != null)
              {
                switch (childElement.Name)
                {
                  case ELEMENT_NAME_description:
                    description = childElement.InnerText;
                    break;
                  case ELEMENT_NAME_doc:
                    doc = childElement.InnerText;
                    break;
                  case ELEMENT_NAME_component:
                    components.Add(ComponentType.Parse(childElement));
                    break;
                }
              }
            }
            string cbundle = element.Attributes[ATTRIBUTE_Cbundle].Value;
            string cvendor = element.HasAttribute(ATTRIBUTE_Cvendor) ? element.Attributes[ATTRIBUTE_Cvendor].Value : null;
            var cclass = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
            var cverstion = new ComponentVersionType(element.Attributes[ATTRIBUTE_Cversion].Value);
            string generator = element.HasAttribute(ATTRIBUTE_generator) ? element.Attributes[ATTRIBUTE_generator].Value : null;
            bool? isDefaultVariant = element.HasAttribute(ATTRIBUTE_isDefaultVariant)
                                       ? bool.Parse(element.Attributes[ATTRIBUTE_isDefaultVariant].Value)
                                       : null;
            return new BundleType(description, doc, components, cbundle, cvendor, cclass, cverstion, generator,
              isDefaultVariant);
          }

          public void GenerateXml(string elementName, XmlWriter writer)
          {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(ATTRIBUTE_Cbundle, CBundle);
            if (CVendor != null)
            {
              writer.WriteAttributeString(ATTRIBUTE_Cvendor, CVendor);
            }
            writer.WriteAttributeString(ATTRIBUTE_Cclass, this.CClass.Value);
            writer.WriteAttributeString(ATTRIBUTE_Cversion, this.CVersion.Value);
            if (Generator != null)
            {
              writer.WriteAttributeString(ATTRIBUTE_generator, this.Generator);
            }
            if (IsDefaultVariant != null)
            {
              writer.WriteAttributeString(ATTRIBUTE_isDefaultVariant, this.IsDefaultVariant.Value.ToString());
            }
            writer.WriteElementString(ELEMENT_NAME_description, Description);
            writer.WriteElementString(ELEMENT_NAME_doc, Doc);
            foreach (var componentType in Components)
            {
              componentType.GenerateXml(ELEMENT_NAME_component, writer);
            }
            writer.WriteEndElement();
          }

          public string DebuggerDisplay
          {
            get
            {
              var displayBuilder = new StringBuilder();
              displayBuilder.AppendFormat(":{0}", this.CBundle);
              displayBuilder.AppendFormat(":{0}", this.CClass);
              if (this.CVersion != null)
              {
                displayBuilder.AppendFormat(":{0}", this.CVersion.Value);
              }
              if (this.CVendor != null)
              {
                displayBuilder.AppendFormat(":{0}", this.CVendor);              
              }
              return displayBuilder.ToString();
            }
          }

          [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
          public class ComponentType
          {
            protected const string ELEMENT_NAME_deprecated = "deprecated";
            const string ELEMENT_NAME_description = "description";
            const string ELEMENT_NAME_RTE_Components_h = "RTE_Components_h";
            const string ELEMENT_NAME_files = "files";
            const string ATTRIBUTE_Cgroup = "Cgroup";
            const string ATTRIBUTE_Csub = "Csub";
            const string ATTRIBUTE_Cvariant = "Cvariant";
            const string ATTRIBUTE_Cversion = "Cversion";
            const string ATTRIBUTE_Capiversion = "Capiversion";
            const string ATTRIBUTE_condition = "condition";
            const string ATTRIBUTE_maxInstances = "maxInstances";
            const string ATTRIBUTE_generator = "generator";
            const string ELEMENT_NAME_file = "file";
            protected internal readonly bool? _Depricated;
            public readonly string Description;
            public readonly string RteComponentsH;
            public readonly IList<FileType> Files;
            public readonly CgroupType CGroup;
            public readonly CsubType CSub;
            public readonly CvariantType CVariant;
            public readonly ComponentVersionType CVersion;
            public readonly ComponentVersionType CApiVersion;
            public readonly string Condition;
            public readonly uint? MaxInstances;
            public readonly string Generator;
            public readonly bool? IsDefaultVariant;

            public bool Depricated
            {
              get
              {
                if (_Depricated == null) return false;
                return _Depricated.Value;
              }
            }

            public ComponentType(bool? depricated, string description, string rteComponentsH,
              IList<FileType> files, CgroupType cgroup, CsubType csub, CvariantType cvariant,
                                 ComponentVersionType cverstion, ComponentVersionType capiVersion, string condition, uint? maxInstances, string generator, bool? isDefaultVariant)
            {
              _Depricated = depricated;
              Description = description;
              RteComponentsH = rteComponentsH;
              Files = new ReadOnlyCollection<FileType>(files);
              CGroup = cgroup;
              CSub = csub;
              CVariant = cvariant;
              CVersion = cverstion;
              CApiVersion = capiVersion;
              Condition = condition;
              MaxInstances = maxInstances;
              Generator = generator;
              IsDefaultVariant = isDefaultVariant;
            }

            internal static ComponentType Parse(XmlElement element)
            {
              bool? depricated = null;
              string description = null;
              string rteComponentsH = null;
              var files = new List<FileType>();
              foreach (XmlNode childNode in element.ChildNodes)
              {
                var childElement = childNode as XmlElement;
                if (childElement != null)
                {
                  switch (childElement.Name)
                  {
                    case ELEMENT_NAME_deprecated:
                      depricated = childElement.InnerText.ParseBool();
                      break;
                    case ELEMENT_NAME_description:
                      description = childElement.InnerText;
                      break;
                    case ELEMENT_NAME_RTE_Components_h:
                      rteComponentsH = childElement.InnerText;
                      break;
                    case ELEMENT_NAME_files:
                      {
                        foreach (XmlNode fileChildNode in childElement.ChildNodes)
                        {
                          var fileChildElement = fileChildNode as XmlElement;
                          if (fileChildElement != null)
                          {
                            files.Add(FileType.Parse(fileChildElement));
                          }
                        }
                      }
                      break;
                  }
                }
              }

              var cgroup = new CgroupType(element.Attributes[ATTRIBUTE_Cgroup].Value);
              var csub = element.HasAttribute(ATTRIBUTE_Csub) ? new CsubType(element.Attributes[ATTRIBUTE_Csub].Value) : null;
              var cvariant = element.HasAttribute(ATTRIBUTE_Cvariant) ? new CvariantType(element.Attributes[ATTRIBUTE_Cvariant].Value) : null;
              var capiversion = element.HasAttribute(ATTRIBUTE_Capiversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Capiversion].Value) : null;
              var cversion = element.HasAttribute(ATTRIBUTE_Cversion) ? new ComponentVersionType(element.Attributes[ATTRIBUTE_Cversion].Value) : null;
              string condition = element.HasAttribute(ATTRIBUTE_condition) ? element.Attributes[ATTRIBUTE_condition].Value : null;
              uint? maxInstances = element.HasAttribute(ATTRIBUTE_maxInstances) ? ParseUInt(element.Attributes[ATTRIBUTE_maxInstances].Value) : default(uint?);
              string generator = element.HasAttribute(ATTRIBUTE_generator) ? element.Attributes[ATTRIBUTE_generator].Value : null;
              bool? isDefaultVariant = element.HasAttribute(ATTRIBUTE_isDefaultVariant) ? bool.Parse(element.Attributes[ATTRIBUTE_isDefaultVariant].Value) : null;
              return new ComponentType(depricated, description, rteComponentsH,
                files, cgroup, csub, cvariant, cversion, capiversion, condition, maxInstances, generator, isDefaultVariant);
            }

            public virtual void GenerateXml(string elementName, XmlWriter writer)
            {
              writer.WriteStartElement(elementName);
              GenerateInnerXmlData(writer);
              writer.WriteEndElement();
            }

            protected void GenerateInnerXmlData(XmlWriter writer)
            {         
              writer.WriteAttributeString(ATTRIBUTE_Cgroup, this.CGroup.Value);
              if (this.CSub != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_Csub, this.CSub.Value);
              }
              if (this.CVariant != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_Cvariant, this.CVariant.Value);
              }
              if (this.CVersion != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_Cversion, this.CVersion.Value);
              }
              if (this.CApiVersion != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_Capiversion, this.CApiVersion.Value);
              }
              if (this.Condition != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_condition, this.Condition);
              }
              if (this.MaxInstances != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_maxInstances, this.MaxInstances.Value.ToString());
              }
              if (this.Generator != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_generator, this.Generator);
              }
              if (this.IsDefaultVariant != null)
              {
                writer.WriteAttributeString(ATTRIBUTE_isDefaultVariant, this.IsDefaultVariant.Value.ToString());
              }

              if (this._Depricated != null)
              {
                writer.WriteElementString(ELEMENT_NAME_deprecated, this._Depricated.Value.ToString());
              }
              writer.WriteElementString(ELEMENT_NAME_description, Description);
              if (RteComponentsH != null)
              {
                writer.WriteElementString(ELEMENT_NAME_RTE_Components_h, RteComponentsH);
              }
              writer.WriteStartElement(ELEMENT_NAME_files);
              foreach (var fileType in Files)
              {
                fileType.GenerateXml(ELEMENT_NAME_file, writer);
              }
              writer.WriteEndElement();
            }

            public virtual string DebuggerDisplay
            {
              get
              {
                var displayBuilder = new StringBuilder();
                if (this.CGroup != null)
                {
                  displayBuilder.AppendFormat("{0}", this.CGroup.Value);
                }
                if (this.CApiVersion != null)
                {
                  displayBuilder.AppendFormat(":{0}", this.CApiVersion.Value);
                }
                if (this.CSub != null)
                {
                  displayBuilder.AppendFormat(":{0}", this.CSub.Value);
                }
                if (this.CVersion != null)
                {
                  displayBuilder.AppendFormat(":{0}", this.CVersion.Value);
                }
                if (this.CVariant != null)
                {
                  displayBuilder.AppendFormat(":{0}", this.CVariant.Value);
                }
                return displayBuilder.ToString();
              }
            }
          }
        }

        [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
        public class ComponentType : BundleType.ComponentType
        {
          const string ATTRIBUTE_Cvendor = "Cvendor";
          const string ATTRIBUTE_Cclass = "Cclass";
          public readonly string CVendor;
          public readonly CclassType CClass;

          public ComponentType(bool? depricated, string description, string rteComponentsH,
            IList<FileType> files, string cvendor, CclassType cclass, CgroupType cgroup, CsubType csub, CvariantType cvariant,
                                 ComponentVersionType cversion, ComponentVersionType capiVersion, string condition, uint? maxInstances, string generator, bool? isDefaultVariant)
            : base(depricated, description, rteComponentsH, files, cgroup, csub, cvariant, cversion, capiVersion,
            condition, maxInstances, generator, isDefaultVariant)
          {
              CVendor = cvendor;
              CClass = cclass;
          }

          internal static ComponentType Parse(XmlElement element)
          {
            var baseElement = BundleType.ComponentType.Parse(element);
            string cvendor = element.HasAttribute(ATTRIBUTE_Cvendor) ? element.Attributes[ATTRIBUTE_Cvendor].Value : null;
            var cclass = new CclassType(element.Attributes[ATTRIBUTE_Cclass].Value);
            return new ComponentType(baseElement._Depricated, baseElement.Description, baseElement.RteComponentsH,
              baseElement.Files, cvendor, cclass, baseElement.CGroup, baseElement.CSub, baseElement.CVariant, 
              baseElement.CVersion, baseElement.CApiVersion, baseElement.Condition, baseElement.MaxInstances, baseElement.Generator, baseElement.IsDefaultVariant);
          }

          public override void GenerateXml(string elementName, XmlWriter writer)
          {
            writer.WriteStartElement(elementName);
            if (CVendor != null)
            {
              writer.WriteAttributeString(ATTRIBUTE_Cvendor, CVendor);
            }
            writer.WriteAttributeString(ATTRIBUTE_Cclass, this.CClass.Value);
            this.GenerateInnerXmlData(writer);
            writer.WriteEndElement();
          }

          public override string DebuggerDisplay
          {
            get
            {
              var displayBuilder = new StringBuilder();
              displayBuilder.Append(this.CClass.Value);
              if (this.CVendor != null)
              {
                displayBuilder.AppendFormat(":{0}", this.CVendor);
              }
              string componentTypeString = base.DebuggerDisplay;
              if (componentTypeString != null)
              {
                displayBuilder.AppendFormat(":{0}", componentTypeString);
              }
              return displayBuilder.ToString();
            }
          }
        }
		    
		public class ComponentsType
        {
			const string ATTRIBUTE_generator = "generator";

			public readonly IList<ComponentGroup> Components;
			public readonly String Generator;

			public ComponentsType(IList<ComponentGroup> components, string generator)
			{
				Components = new ReadOnlyCollection<ComponentGroup>(components);
				this.Generator = generator;
            }

            internal static ComponentsType Parse(XmlElement element)
            {
				List<ComponentGroup> components = new List<ComponentGroup>();
				foreach (XmlNode childNode in element.ChildNodes)
				{
					XmlElement childElement = childNode as XmlElement;
					if (childElement != null)
					{
						components.Add(ComponentGroup.Parse(childElement));
					}
				}
				string generator = element.HasAttribute(ATTRIBUTE_generator) ? element.Attributes[ATTRIBUTE_generator].Value : null;
				return new ComponentsType(components, generator);
			}

            public void GenerateXml(string elementName, XmlWriter writer)
            {
				writer.WriteStartElement(elementName);
				if (this.Generator != null)
				{
					writer.WriteAttributeString(ATTRIBUTE_generator, this.Generator);
				}
				foreach (ComponentGroup componentGroup in Components)
				{
				   componentGroup.GenerateXml(writer);
				}
				writer.WriteEndElement();
            }
        }

        public class SequenceElementGroup
        {
			private const string ELEMENT_NAME_BLOCK = "block";
			private const string ELEMENT_NAME_CONTROL = "control";

			public readonly SequenceBlockType Block;
			public readonly SequenceControlType Control;

			public SequenceElementGroup(SequenceBlockType block)
			{
				Block = block;
			}

			public SequenceElementGroup(SequenceControlType control)
			{
				Control = control;
			}

			internal static SequenceElementGroup Parse(XmlElement element)
			{
				if (element.Name == ELEMENT_NAME_BLOCK)
				{
					return new SequenceElementGroup(SequenceBlockType.Parse(element));
				}
				else
				{
					return new SequenceElementGroup(SequenceControlType.Parse(element));
				}
			}

			public void GenerateXml(XmlWriter writer)
			{
				if (Block != null)
				{
					Block.GenerateXml(ELEMENT_NAME_BLOCK, writer);
				}
				else
				{
					Control.GenerateXml(ELEMENT_NAME_CONTROL, writer);
				}
			}
        }

		public partial class DefaultDevicePropertiesGroup
		{
			private const string ELEMENT_NAME_COMPILE = "compile";
			private const string ELEMENT_NAME_MEMORY = "memory";
			private const string ELEMENT_NAME_ALGORITHM = "algorithm";
			private const string ELEMENT_NAME_BOOK = "book";
			private const string ELEMENT_NAME_DESCRIPTION = "description";
			private const string ELEMENT_NAME_FEATURE = "feature";
			private const string ELEMENT_NAME_ENVIRONMENT = "environment";
			private const string ELEMENT_NAME_DEBUGPORT = "debugport";
			private const string ELEMENT_NAME_DEBUG = "debug";
			private const string ELEMENT_NAME_TRACE = "trace";
			private const string ELEMENT_NAME_DEBUGVARS = "debugvars";
			private const string ELEMENT_NAME_SEQUENCES = "sequences";

			public readonly CompileType Compile;
			public readonly MemoryType Memory;
			public readonly AlgorithmType Algorithm;
			public readonly BookType Book;
			public readonly DescriptionType Description;
			public readonly DeviceFeatureType DeviceFeature;
			public readonly EnvironmentType Environment;
			public readonly DebugPortType DebugPort;
			public readonly DebugType Debug;
			public readonly TraceType Trace;
			public readonly DebugVarsType DebugVars;
			public readonly SequencesType Sequences;

			public DefaultDevicePropertiesGroup(CompileType compile)
			{
				Compile = compile;
			}

			public DefaultDevicePropertiesGroup(MemoryType memory)
			{
				Memory = memory;
			}

			public DefaultDevicePropertiesGroup(AlgorithmType algorithm)
			{
				Algorithm = algorithm;
			}

			public DefaultDevicePropertiesGroup(BookType book)
			{
				Book = book;
			}

			public DefaultDevicePropertiesGroup(DescriptionType description)
			{
				Description = description;
			}

			public DefaultDevicePropertiesGroup(DeviceFeatureType deviceFeature)
			{
				DeviceFeature = deviceFeature;
			}

			public DefaultDevicePropertiesGroup(EnvironmentType environment)
			{
				Environment = environment;
			}

			public DefaultDevicePropertiesGroup(DebugPortType debugPort)
			{
				DebugPort = debugPort;
			}

			public DefaultDevicePropertiesGroup(DebugType debug)
			{
				Debug = debug;
			}

			public DefaultDevicePropertiesGroup(TraceType trace)
			{
				Trace = trace;
			}

			public DefaultDevicePropertiesGroup(DebugVarsType debugVars)
			{
				DebugVars = debugVars;
			}

			public DefaultDevicePropertiesGroup(SequencesType sequences)
			{
				Sequences = sequences;
			}

			internal static DefaultDevicePropertiesGroup Parse(XmlElement element)
			{
				switch (element.Name)
				{
					case ELEMENT_NAME_COMPILE:
						return new DefaultDevicePropertiesGroup(CompileType.Parse(element));

					case ELEMENT_NAME_MEMORY:
						return new DefaultDevicePropertiesGroup(MemoryType.Parse(element));

					case ELEMENT_NAME_ALGORITHM:
						return new DefaultDevicePropertiesGroup(AlgorithmType.Parse(element));

					case ELEMENT_NAME_BOOK:
						return new DefaultDevicePropertiesGroup(BookType.Parse(element));

					case ELEMENT_NAME_DESCRIPTION:
						return new DefaultDevicePropertiesGroup(DescriptionType.Parse(element));

					case ELEMENT_NAME_FEATURE:
						return new DefaultDevicePropertiesGroup(DeviceFeatureType.Parse(element));

					case ELEMENT_NAME_ENVIRONMENT:
						return new DefaultDevicePropertiesGroup(EnvironmentType.Parse(element));

					case ELEMENT_NAME_DEBUGPORT:
						return new DefaultDevicePropertiesGroup(DebugPortType.Parse(element));

					case ELEMENT_NAME_DEBUG:
						return new DefaultDevicePropertiesGroup(DebugType.Parse(element));

					case ELEMENT_NAME_TRACE:
						return new DefaultDevicePropertiesGroup(TraceType.Parse(element));

					case ELEMENT_NAME_DEBUGVARS:
						return new DefaultDevicePropertiesGroup(DebugVarsType.Parse(element));

					case ELEMENT_NAME_SEQUENCES:
						return new DefaultDevicePropertiesGroup(SequencesType.Parse(element));

					default:
						throw new ArgumentException("Could not find the element name.");
				}
			}
		}
	}
}
