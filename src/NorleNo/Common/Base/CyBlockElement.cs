/*
 * Defines the abstract base for register-map entries. Each entry holds a base name, name,
 * description, base address, size and hidden flag, and derives its full name, C define names and
 * header inclusion from them. Derived types supply the address and size names, XML attribute and
 * child handling, and visitor dispatch. The define properties join a fixed prefix to those names.
 * Lookup by full name here matches only the element itself and is virtual so derived types can
 * widen it.
 */
namespace NorleNo.Common.Base
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;

    [Guid("B2823B03-2570-431c-9E86-6536B1332DE7")]
    [CyTypeMapper]
    [CySerializable]
    public abstract class CyBlockElement : ICyXmlChildAddedHandler, ICyXmlAttrMapper, ICyBlockRegMapVisitable
    {
        [CyNonSerializable]
        public const string CyDevPrefix = "CYDEV_";
        [CyNonSerializable]
        public const string CyRegPrefix = "CYREG_";
        protected int m_version;
        protected string m_baseName;
        protected string m_name;
        protected string m_desc;
        protected uint m_baseAddr;
        protected uint m_size;
        protected bool m_hidden;
        private string m_shortName;
        protected CyAllowInclude m_allowInclude;

        /// <summary>
        /// Archive-path constructor: it sets no fields, leaving each at its default value.
        /// </summary>
        protected CyBlockElement(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary>
        /// The include policy starts at DEFAULT, so GenerateInclude follows the hidden flag until
        /// the policy is changed.
        /// </summary>
        protected CyBlockElement(string baseName, string name, string desc, uint baseAddr, uint size, bool hidden)
        {
            this.m_baseName = baseName;
            this.m_desc = desc;
            this.m_name = name;
            this.m_baseAddr = baseAddr;
            this.m_size = size;
            this.m_allowInclude = CyAllowInclude.DEFAULT;
            this.m_hidden = hidden;
        }

        /// <summary>
        /// Matches by exact, case-sensitive comparison against FullName; any other name yields
        /// null.
        /// </summary>
        public virtual CyBlockElement GetElementByFullName(string fullName)
        {
            if (this.FullName != fullName)
            {
                return null;
            }
            return this;
        }

        [CyXmlChildAddedHandler]
        public abstract bool ChildAddedHandler(CyXmlParser p, object child, string childElement);
        [CyXmlAttrMapper]
        public abstract bool MapXmlAttribute(CyXmlParser p, XmlReader r);
        public abstract void Visit(ICyBlockRegMapVisitor visitor);
        /// <summary>
        /// Accepts exactly the eight spellings below. Anything else, such as "yes" or " true" with
        /// a leading space, throws ArgumentException rather than returning a default.
        /// </summary>
        protected internal static bool ParseXmlBool(string value)
        {
            switch (value)
            {
                case "1":
                case "true":
                case "True":
                case "TRUE":
                    return true;
                case "0":
                case "false":
                case "False":
                case "FALSE":
                    return false;
                default:
                    throw new ArgumentException(string.Format("Invalid xs:boolean value \"{0}\"", value));
            }
        }

        public override string ToString() =>
            this.Name;

        public abstract string AddressName { get; }

        public uint Address =>
            this.m_baseAddr;

        public virtual string AddressShortName =>
            this.AddressName;

        public string BaseName
        {
            get => 
                this.m_baseName;
            protected internal set
            {
                this.m_baseName = value;
            }
        }

        public string Desc =>
            this.m_desc;

        /// <summary>
        /// Long define form: an element whose AddressName is "USB_CR0" yields "CYDEV_USB_CR0".
        /// </summary>
        public virtual string DefineAddress =>
            ("CYDEV_" + this.AddressName);

        public virtual string DefineSize =>
            ("CYDEV_" + this.SizeName);

        public bool Hidden =>
            this.m_hidden;

        /// <summary>
        /// Joins base name and name with an underscore: base "USB" and name "CR0" give "USB_CR0",
        /// while a null or empty base name gives just "CR0".
        /// </summary>
        public virtual string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.m_baseName))
                {
                    return (this.m_baseName + "_" + this.m_name);
                }
                return this.m_name;
            }
        }

        /// <summary>
        /// DEFAULT defers to visibility, so shown elements are included and hidden ones are not.
        /// FORCE_ALLOW always includes, and FORCE_DISALLOW, its alias FORCE_DENY or any other value
        /// excludes.
        /// </summary>
        public bool GenerateInclude
        {
            get
            {
                if (this.m_allowInclude == CyAllowInclude.DEFAULT)
                {
                    return !this.m_hidden;
                }
                return (this.m_allowInclude == CyAllowInclude.FORCE_ALLOW);
            }
        }

        public string Name =>
            this.m_name;

        /// <summary>
        /// Falls back to FullName until a short name is assigned through the internal setter.
        /// </summary>
        public string ShortName
        {
            get => 
                (this.m_shortName ?? this.FullName);
            internal set
            {
                this.m_shortName = value;
            }
        }

        /// <summary>
        /// Short define form uses the CYREG_ prefix with the short address name, which defaults to
        /// AddressName.
        /// </summary>
        public virtual string ShortDefineAddress =>
            ("CYREG_" + this.AddressShortName);

        public virtual string ShortDefineSize =>
            ("CYREG_" + this.SizeShortName);

        public uint Size =>
            this.m_size;

        public abstract string SizeName { get; }

        public virtual string SizeShortName =>
            this.SizeName;

        protected int Version =>
            this.m_version;

        /// <summary>
        /// FORCE_DENY shares the value 0 with FORCE_DISALLOW, so the two names are interchangeable.
        /// </summary>
        [Guid("3C202D93-EEC4-46f7-9FEE-A6330DBFDB95")]
        [CyTypeMapper]
        public enum CyAllowInclude
        {
            DEFAULT = -1,
            FORCE_DISALLOW = 0,
            FORCE_ALLOW = 1,
            FORCE_DENY = FORCE_DISALLOW
        }
    }
}
