/*
 * Keeps a fixed registry of named build types, each pairing a name string with a comment style. A
 * static dictionary keyed by that name is filled by the static constructor, and name lookups
 * resolve to the shared instances, with two legacy names mapped onto current C build types. Type
 * converters turn build types, and build-type/parent pairs joined by a semicolon, to and from
 * strings through that same lookup. A build type can write a block of text marked as disabled code
 * in its own comment syntax. A separate launcher finds an installed document manager executable,
 * caches its path in a static field, and starts it with a launched-by argument built from the
 * application version.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Static registry of build types. Static field initializers run in textual order before the
    /// static constructor body, so every instance below already exists when the constructor
    /// registers it.
    /// </summary>
    [DebuggerDisplay("*NumBuildTypes={m_buildTypes.Count}")]
    public static class CyBuildTypeMgr
    {
        /// <summary>
        /// These names are the registry keys, and they are the strings written out by ToString and
        /// both type converters.
        /// </summary>
        public const string BT_GNU_ARM_ASM_FILE = "GNU_ARM_ASM_FILE";
        public const string BT_KEIL_8051_ASM_FILE = "KEIL_8051_ASM_FILE";
        public const string BT_REALVIEW_ARM_ASM_FILE = "REALVIEW_ARM_ASM_FILE";
        public const string BT_IAR_ASM_FILE = "IAR_ASM_FILE";
        public const string BT_C_FILE = "C_FILE";
        public const string BT_8051_C_FILE = "DP8051_C_FILE";
        public const string BT_ARM_C_FILE = "ARM_C_FILE";
        public const string BT_NONE = "NONE";
        public const string BT_KEIL_8051_LIB_DEBUG_FILE = "KEIL_8051_LIB_DEBUG_FILE";
        public const string BT_KEIL_8051_LIB_RELEASE_FILE = "KEIL_8051_LIB_RELEASE_FILE";
        public const string BT_KEIL_8051_LIB_BOTH_FILE = "KEIL_8051_LIB_BOTH_FILE";
        public const string BT_GNU_ARMCM3_LIB_DEBUG_FILE = "GNU_ARMCM3_LIB_DEBUG_FILE";
        public const string BT_IAR_ARMCM3_LIB_DEBUG_FILE = "IAR_ARMCM3_LIB_DEBUG_FILE";
        public const string BT_MDK_ARMCM3_LIB_DEBUG_FILE = "MDK_ARMCM3_LIB_DEBUG_FILE";
        public const string BT_GNU_ARMCM3_LIB_RELEASE_FILE = "GNU_ARMCM3_LIB_RELEASE_FILE";
        public const string BT_IAR_ARMCM3_LIB_RELEASE_FILE = "IAR_ARMCM3_LIB_RELEASE_FILE";
        public const string BT_MDK_ARMCM3_LIB_RELEASE_FILE = "MDK_ARMCM3_LIB_RELEASE_FILE";
        public const string BT_GNU_ARMCM3_LIB_BOTH_FILE = "GNU_ARMCM3_LIB_BOTH_FILE";
        public const string BT_IAR_ARMCM3_LIB_BOTH_FILE = "IAR_ARMCM3_LIB_BOTH_FILE";
        public const string BT_MDK_ARMCM3_LIB_BOTH_FILE = "MDK_ARMCM3_LIB_BOTH_FILE";
        public const string BT_GNU_ARMCM0_LIB_DEBUG_FILE = "GNU_ARMCM0_LIB_DEBUG_FILE";
        public const string BT_IAR_ARMCM0_LIB_DEBUG_FILE = "IAR_ARMCM0_LIB_DEBUG_FILE";
        public const string BT_MDK_ARMCM0_LIB_DEBUG_FILE = "MDK_ARMCM0_LIB_DEBUG_FILE";
        public const string BT_GNU_ARMCM0_LIB_RELEASE_FILE = "GNU_ARMCM0_LIB_RELEASE_FILE";
        public const string BT_IAR_ARMCM0_LIB_RELEASE_FILE = "IAR_ARMCM0_LIB_RELEASE_FILE";
        public const string BT_MDK_ARMCM0_LIB_RELEASE_FILE = "MDK_ARMCM0_LIB_RELEASE_FILE";
        public const string BT_GNU_ARMCM0_LIB_BOTH_FILE = "GNU_ARMCM0_LIB_BOTH_FILE";
        public const string BT_IAR_ARMCM0_LIB_BOTH_FILE = "IAR_ARMCM0_LIB_BOTH_FILE";
        public const string BT_MDK_ARMCM0_LIB_BOTH_FILE = "MDK_ARMCM0_LIB_BOTH_FILE";
        /// <summary>
        /// Legacy names that are never registered. GetBuildType recognizes them only as aliases
        /// after a normal lookup fails.
        /// </summary>
        private const string BT_PRIVONO3_C_FILE = "C_PrivoNo3_8";
        private const string BT_PRIVONO5_C_FILE = "C_PrivoNo5_32";

        /// <summary>
        /// Assembly build types use semicolon comments, C build types use C style, and library
        /// builds and NONE use UNKNOWN. The style decides how WriteDisabledRegion marks text.
        /// </summary>
        public static readonly CyBuildType KEIL_8051_ASM_FILE = new CyBuildType(BT_KEIL_8051_ASM_FILE, CyCommentStyle.LEADING_SEMICOLON);
        public static readonly CyBuildType GNU_ARM_ASM_FILE = new CyBuildType(BT_GNU_ARM_ASM_FILE, CyCommentStyle.LEADING_SEMICOLON);
        public static readonly CyBuildType MDK_ARM_ASM_FILE = new CyBuildType(BT_REALVIEW_ARM_ASM_FILE, CyCommentStyle.LEADING_SEMICOLON);
        /// <summary>
        /// This is the same object as MDK_ARM_ASM_FILE, not a second instance, so it is registered
        /// only once under the REALVIEW name string.
        /// </summary>
        public static readonly CyBuildType REALVIEW_ARM_ASM_FILE = MDK_ARM_ASM_FILE;
        public static readonly CyBuildType IAR_ARM_ASM_FILE = new CyBuildType(BT_IAR_ASM_FILE, CyCommentStyle.LEADING_SEMICOLON);
        public static readonly CyBuildType C_FILE = new CyBuildType(BT_C_FILE, CyCommentStyle.C_STYLE);
        public static readonly CyBuildType ARM_C_FILE = new CyBuildType(BT_ARM_C_FILE, CyCommentStyle.C_STYLE);
        public static readonly CyBuildType DP8051_C_FILE = new CyBuildType(BT_8051_C_FILE, CyCommentStyle.C_STYLE);
        public static readonly CyBuildType NONE = new CyBuildType(BT_NONE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType KEIL_8051_LIB_DEBUG = new CyBuildType(BT_KEIL_8051_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType KEIL_8051_LIB_RELEASE = new CyBuildType(BT_KEIL_8051_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType KEIL_8051_LIB_BOTH = new CyBuildType(BT_KEIL_8051_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);

        public static readonly CyBuildType GNU_ARMCM3_LIB_DEBUG = new CyBuildType(BT_GNU_ARMCM3_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM3_LIB_DEBUG = new CyBuildType(BT_MDK_ARMCM3_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM3_LIB_DEBUG = new CyBuildType(BT_IAR_ARMCM3_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        /// <summary>
        /// The RVDS variants are private and their names are written inline, yet the static
        /// constructor still registers them, so lookups by those names succeed even though no
        /// public field exposes them.
        /// </summary>
        private static readonly CyBuildType RVDS_ARMCM3_LIB_DEBUG = new CyBuildType("RVDS_ARMCM3_LIB_DEBUG_FILE", CyCommentStyle.UNKNOWN);

        public static readonly CyBuildType GNU_ARMCM3_LIB_RELEASE = new CyBuildType(BT_GNU_ARMCM3_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM3_LIB_RELEASE = new CyBuildType(BT_MDK_ARMCM3_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM3_LIB_RELEASE = new CyBuildType(BT_IAR_ARMCM3_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        private static readonly CyBuildType RVDS_ARMCM3_LIB_RELEASE = new CyBuildType("RVDS_ARMCM3_LIB_RELEASE_FILE", CyCommentStyle.UNKNOWN);

        public static readonly CyBuildType GNU_ARMCM3_LIB_BOTH = new CyBuildType(BT_GNU_ARMCM3_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM3_LIB_BOTH = new CyBuildType(BT_MDK_ARMCM3_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM3_LIB_BOTH = new CyBuildType(BT_IAR_ARMCM3_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        private static readonly CyBuildType RVDS_ARMCM3_LIB_BOTH = new CyBuildType("RVDS_ARMCM3_LIB_BOTH_FILE", CyCommentStyle.UNKNOWN);
        
        public static readonly CyBuildType GNU_ARMCM0_LIB_DEBUG = new CyBuildType(BT_GNU_ARMCM0_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM0_LIB_DEBUG = new CyBuildType(BT_MDK_ARMCM0_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM0_LIB_DEBUG = new CyBuildType(BT_IAR_ARMCM0_LIB_DEBUG_FILE, CyCommentStyle.UNKNOWN);
        private static readonly CyBuildType RVDS_ARMCM0_LIB_DEBUG = new CyBuildType("RVDS_ARMCM0_LIB_DEBUG_FILE", CyCommentStyle.UNKNOWN);

        public static readonly CyBuildType GNU_ARMCM0_LIB_RELEASE = new CyBuildType(BT_GNU_ARMCM0_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM0_LIB_RELEASE = new CyBuildType(BT_MDK_ARMCM0_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM0_LIB_RELEASE = new CyBuildType(BT_IAR_ARMCM0_LIB_RELEASE_FILE, CyCommentStyle.UNKNOWN);
        private static readonly CyBuildType RVDS_ARMCM0_LIB_RELEASE = new CyBuildType("RVDS_ARMCM0_LIB_RELEASE_FILE", CyCommentStyle.UNKNOWN);

        public static readonly CyBuildType GNU_ARMCM0_LIB_BOTH = new CyBuildType(BT_GNU_ARMCM0_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType MDK_ARMCM0_LIB_BOTH = new CyBuildType(BT_MDK_ARMCM0_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        public static readonly CyBuildType IAR_ARMCM0_LIB_BOTH = new CyBuildType(BT_IAR_ARMCM0_LIB_BOTH_FILE, CyCommentStyle.UNKNOWN);
        private static readonly CyBuildType RVDS_ARMCM0_LIB_BOTH = new CyBuildType("RVDS_ARMCM0_LIB_BOTH_FILE", CyCommentStyle.UNKNOWN);
        

        [Flags]
        private enum BuildType
        {
            NONE = 0x00,
            C_FILE = 0x01,
            ASM_FILE = 0x02
        }

        /// <summary>
        /// Maps each build type's Name to its single shared instance. It is written only by Add,
        /// which only the static constructor calls.
        /// </summary>
        private static readonly CyDictionary<string, CyBuildType> m_buildTypes = new CyDictionary<string, CyBuildType>();

        /// <summary>
        /// Hands back the registered instances themselves, so callers compare against the same
        /// objects the public fields hold.
        /// </summary>
        public static System.Collections.Generic.ICollection<CyBuildType> GetAllBuildTypes()
        {
            return m_buildTypes.Values;
        }

        /// <summary>
        /// Resolves a name in up to two steps: a registry hit wins, otherwise one of the two legacy
        /// names is mapped, otherwise the result is null. For example, "C_PrivoNo3_8" misses the
        /// registry and returns DP8051_C_FILE.
        /// </summary>
        public static CyBuildType GetBuildType(string bldTypeName)
        {
            CyBuildType type;
            m_buildTypes.TryGetValue(bldTypeName, out type);
            // TryGetValue leaves type null on a miss, which is what sends unknown names into the
            // legacy mapping.
            if (type == null)
            {
                // convert old build type
                if (bldTypeName == BT_PRIVONO3_C_FILE)
                {
                    type = DP8051_C_FILE;
                }
                else if (bldTypeName == BT_PRIVONO5_C_FILE)
                {
                    type = ARM_C_FILE;
                }
            }
            
            return type;
        }

        /// <summary>
        /// Registers a build type under its own Name, so a name is only found when it equals a
        /// build type's Name exactly.
        /// </summary>
        private static void Add(CyBuildType t)
        {
            m_buildTypes.Add(t.Name, t);
        }

        /// <summary>
        /// Registers every public and private instance, including the RVDS ones and NONE.
        /// REALVIEW_ARM_ASM_FILE is not added separately because it is the MDK instance.
        /// </summary>
        static CyBuildTypeMgr()
        {
            Add(C_FILE);
            Add(ARM_C_FILE);
            Add(DP8051_C_FILE);
            Add(GNU_ARM_ASM_FILE);
            Add(KEIL_8051_ASM_FILE);
            Add(MDK_ARM_ASM_FILE);
            Add(IAR_ARM_ASM_FILE);

            Add(KEIL_8051_LIB_DEBUG);
            Add(KEIL_8051_LIB_RELEASE);
            Add(KEIL_8051_LIB_BOTH);
            
            Add(GNU_ARMCM3_LIB_DEBUG);
            Add(MDK_ARMCM3_LIB_DEBUG);
            Add(IAR_ARMCM3_LIB_DEBUG);
            
            Add(GNU_ARMCM3_LIB_RELEASE);
            Add(MDK_ARMCM3_LIB_RELEASE);
            Add(IAR_ARMCM3_LIB_RELEASE);
            
            Add(GNU_ARMCM3_LIB_BOTH);
            Add(MDK_ARMCM3_LIB_BOTH);
            Add(IAR_ARMCM3_LIB_BOTH);

            Add(GNU_ARMCM0_LIB_DEBUG);
            Add(MDK_ARMCM0_LIB_DEBUG);
            Add(IAR_ARMCM0_LIB_DEBUG);
            
            Add(GNU_ARMCM0_LIB_RELEASE);
            Add(MDK_ARMCM0_LIB_RELEASE);
            Add(IAR_ARMCM0_LIB_RELEASE);
            
            Add(GNU_ARMCM0_LIB_BOTH);
            Add(MDK_ARMCM0_LIB_BOTH);
            Add(IAR_ARMCM0_LIB_BOTH);

            Add(RVDS_ARMCM3_LIB_DEBUG);
            Add(RVDS_ARMCM3_LIB_RELEASE);
            Add(RVDS_ARMCM3_LIB_BOTH);
            Add(RVDS_ARMCM0_LIB_DEBUG);
            Add(RVDS_ARMCM0_LIB_RELEASE);
            Add(RVDS_ARMCM0_LIB_BOTH);
            Add(NONE);
        }
    }
    
    /// <summary>
    /// Converts strings to shared build types through GetBuildType. An unrecognized name therefore
    /// converts to null rather than to a new instance.
    /// </summary>
    internal class CyBuildTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof (String));
        }
        
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof (String));
        }
        
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                return CyBuildTypeMgr.GetBuildType((string) value);
            }
            return null;
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Writes the build type's Name through ToString. Any other destination type yields
            // null.
            if (typeof (string) == destinationType)
                return (value as CyBuildType).ToString();
            
            return null;
        }
    }

    
    /// <summary>
    /// Immutable value with a name and a comment style. Instances are shared through the registry,
    /// and outside this assembly new ones can only be built through the archiver constructor.
    /// </summary>
    [TypeConverter(typeof(CyBuildTypeConverter))]
        [DebuggerDisplay("Name={Name} CommentStyle={CommentStyle}")]
        [Guid("AF74A77C-11A3-48db-A6E2-A7C571BC0C6C")]
        [CyTypeMapper]
        [CySerializable]
        public class CyBuildType : ICloneable
    {
        /// <summary>
        /// Archiver constructor assigns nothing, so Name stays null and CommentStyle keeps the
        /// enum's default value.
        /// </summary>
        public CyBuildType(CyArchiver ar)
        {
            
        }

        public readonly string Name;
        public readonly CyCommentStyle CommentStyle;// defaults to unknown

        /// <summary>
        /// Internal, so the registry's named instances are the only ones this constructor produces
        /// outside this assembly's code.
        /// </summary>
        internal CyBuildType(string name, CyCommentStyle style)
        {
            this.Name = name;
            this.CommentStyle = style;
        }

        /// <summary>
        /// Writes a header line, then the text with each line prefixed by startComment, then a
        /// footer line, all in the syntax of CommentStyle. C_STYLE fences the block with #if
        /// 0/#endif and UNKNOWN with "--" markers, and neither prefixes individual lines, which is
        /// why startComment stays empty for them.
        /// </summary>
        public void WriteDisabledRegion(TextWriter dst, string text)
        {
            string startComment = "";

            switch (CommentStyle)
            {
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine("#if 0 /* {0} */", "begin disabled code");
                    break;
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("// {0}", "begin disabled code");
                    startComment = "// ";
                    break;
                case CyCommentStyle.LEADING_HASH:
                    dst.WriteLine("# {0}", "begin disabled code");
                    startComment = "# ";
                    break;
                case CyCommentStyle.LEADING_SEMICOLON:
                    dst.WriteLine("; {0}", "begin disabled code");
                    startComment = "; ";
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "begin disabled code");
                    break;
            }

            int i = 0;
            int len = 0;
            char[] charsToFind = new char[] { '\r', '\n' };

            // Each pass finds the next line-break character, then swallows the whole run of \r and
            // \n after it, so line breaks stay attached to the line before them. For "a\r\nb", the
            // first pass finds index 1, advances to 3, and writes prefix + "a\r\n" with i=3. The
            // next search from 3 returns -1, so the loop ends. For "a\n\nb", "a\n\n" is one
            // segment, so the empty line gets no prefix of its own.
            while (len < text.Length && (len = text.IndexOfAny(charsToFind, len)) > -1)
            {
                while (len < (text.Length) && charsToFind.Contains(text[len]))
                {
                    len++;
                }

                dst.Write(startComment);
                string str = text.Substring(i, len - i);
                dst.Write(str);
                i = len;
            }

            // Writes the last line when the text does not end in a line break, as with "b" in the
            // example above. When it does end in one, i equals the length and nothing more is
            // written.
            if (i < text.Length)
            {
                dst.Write(startComment);
                dst.Write(text.Substring(i));
            }

            // The footer starts right after the last character written. For C_STYLE, WriteLine
            // first ends the current line, so text that already ends in a break leaves an empty
            // line before #endif.
            switch (CommentStyle)
            {
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine();
                    dst.WriteLine("#endif /* {0} */", "end disabled code");
                    break;
                case CyCommentStyle.LEADING_SEMICOLON:
                case CyCommentStyle.LEADING_HASH:
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("{0}{1}", startComment, "end disabled code");
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "end disabled code");
                    break;
            }
        }

        /// <summary>
        /// Returns Name, the key that GetBuildType and the converters use to round-trip a build
        /// type.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region ICloneable Members

        /// <summary>
        /// Returns the same instance, so a clone keeps reference identity with the registry entry
        /// it came from.
        /// </summary>
        object ICloneable.Clone()
        {
            return this;
        }

        #endregion
    }

    /// <summary>
    /// Build type plus a parent string. The build type can be replaced later, but the parent is
    /// fixed at construction.
    /// </summary>
    [DebuggerDisplay("BuildType={BuildType.ToString()}, Parent={Parent}")]
    public class CyBuildTypeParentPair
    {
        private CyBuildType m_buildType;
        private string m_parent;

        public CyBuildType BuildType
        {
            get { return m_buildType; }
            set { m_buildType = value; }
        }
        
        public string Parent
        {
            get { return m_parent; }
        }

        public CyBuildTypeParentPair(CyBuildType buildType, string parent)
        {
            m_buildType = buildType;
            m_parent = parent;
        }
    }

    /// <summary>
    /// Serializes a build-type/parent pair as "Name;Parent" and parses that form back.
    /// </summary>
    public class CyBuildParentConverter : TypeConverter
    {
        /// <summary>
        /// Separator between the build type name and the parent in the serialized form.
        /// </summary>
        private char m_splitChar = ';';
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits on the separator, resolves the first piece through GetBuildType, and takes the
        /// second piece as parent. For example, "C_FILE;Lib" gives the C_FILE instance with parent
        /// "Lib". "C_FILE;a;b" gives parent "a". A string with no separator has one piece, so
        /// split1[1] throws IndexOutOfRangeException. An unknown name gives a pair with a null
        /// build type.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                string str = (string)value;
                string[] split1 = str.Split(m_splitChar);
                CyBuildType bldType = CyBuildTypeMgr.GetBuildType(split1[0]);

                return new CyBuildTypeParentPair(bldType, split1[1]);
            }
            return null;
        }

        /// <summary>
        /// Ignores destinationType and always produces the "Name;Parent" string. It casts value
        /// directly, so the value must be a CyBuildTypeParentPair with a non-null BuildType.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            CyBuildTypeParentPair typeParentPair = (CyBuildTypeParentPair)value;
            string str = typeParentPair.BuildType.Name + m_splitChar + typeParentPair.Parent;
            return str;
        }
    }

    /// <summary>
    /// Finds and starts the document manager. Its located path is cached in one static field shared
    /// by every method here.
    /// </summary>
    public class CyCDMLauncher
    {
        /// <summary>
        /// File name searched for inside the folder returned by GetCDMIniFolderPath.
        /// </summary>
        private const string CDMFileName = @"Galdenia_Document_Manager.ini";
        /// <summary>
        /// Set or cleared by IsCDMInstalled, set by GetDocMgrPathFromIni on success, cleared by
        /// ResetCDMPath, and read by GetDocMgrPath.
        /// </summary>
        private static string s_docMgrPath = null;

        /// <summary>
        /// Wraps the path in quotes unless it already starts with one.
        /// </summary>
        private static string HandleFilePathWhitespace(string filePath)
        {
            if (!filePath.StartsWith("\""))
            {
                filePath = String.Format(@"""{0}""", filePath);
            }
            return filePath;
        }

        /// <summary>
        /// Quotes the path so that spaces in it survive as a single argument, then passes it as the
        /// "-open" argument.
        /// </summary>
        public static CyErr OpenDatasheet(string filePath)
        {
            // assume filePath maps to a valid file
            filePath = HandleFilePathWhitespace( filePath );
            return LaunchCDMExecutable("-open " + filePath);
        }

        /// <summary>
        /// Calls IsCDMInstalled first because that call refreshes the cached path read by
        /// GetDocMgrPath. Arguments are the launched-by prefix plus the caller's text. For version
        /// 3.1 and "-open \"x.pdf\"", this gives "-launchedby PrivoNo_Creator_31 -open \"x.pdf\"".
        /// Major and minor are joined with no separator, so 3.10 and 31.0 both produce "310".
        /// </summary>
        public static CyErr LaunchCDMExecutable(string arguments)
        {
            CyErr err;
            if (CyCDMLauncher.IsCDMInstalled())
            {
                string docMgrPath = CyCDMLauncher.GetDocMgrPath();
                if (!string.IsNullOrEmpty(docMgrPath))
                {
                    CyApp app = CyApp.GetCurrentApp();
                    Version ver = app.AppVersion;

                    // append the "-launchedBy" parameter
                    string launchArgs = string.Format(@"-launchedby PrivoNo_Creator_{0}{1} ", ver.Major, ver.Minor);

                    // append the original command
                    if (!string.IsNullOrEmpty(arguments))
                    {
                        launchArgs += arguments;
                    }

                    // determine the directory the executable was found in
                    string workingDir = Path.GetDirectoryName(docMgrPath) ?? string.Empty;

                    // set up info for process to start
                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(docMgrPath, launchArgs);
                    info.WorkingDirectory = workingDir;

                    err = CyCDMLauncher.LaunchExecutable(info);
                }
                else
                {
                    err = new CyErr("Could not locate Galdenia Document Manager executable");
                }
            }
            else
            {
                err = new CyErr("Galdenia Document Manager is not installed");
            }

            return err;
        }

        /// <summary>
        /// Returns CyErr.Ok once Start succeeds. Only the three exception types below become an
        /// error message prefixed with the file name; any other exception propagates. Disposing the
        /// Process object releases only the local handle, and the started program keeps running.
        /// </summary>
        private static CyErr LaunchExecutable(System.Diagnostics.ProcessStartInfo info)
        {
            CyErr err = CyErr.Ok;
            try
            {
                using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                {
                    proc.StartInfo = info;
                    proc.Start();
                }
            }
            catch (System.InvalidOperationException ioe)
            {
                err = new CyErr("{0}: {1}", info.FileName, ioe.Message);
            }
            catch (System.ComponentModel.Win32Exception w32e)
            {
                err = new CyErr("{0}: {1}", info.FileName, w32e.Message);
            }
            catch (System.IO.FileNotFoundException fnfe)
            {
                err = new CyErr("{0}: {1}", info.FileName, fnfe.Message);
            }
            return err;
        }

        /// <summary>
        /// Sets the docMgrPath if we return true.
        /// </summary>
        public static bool IsCDMInstalled()
        {
            bool result = false;
            string exePath = null;
            // Takes the element that ends up last after sorting the installed tools by their own
            // ordering. If that tool's exe path is empty or missing, the result is false and the
            // ini file is not consulted; the ini fallback runs only when the tool list is empty.
            List<LanmeFen.CyInstalledTool> tools = LanmeFen.CyInstalledTools.GetInstalledTools(LanmeFen.CyInstalledTools.CDM_GUID);
            
            if (tools.Count > 0)
            {
                tools.Sort();
                LanmeFen.CyInstalledTool tool = tools[tools.Count - 1];
                exePath = tool.ExePath;
                if (!string.IsNullOrEmpty(exePath))
                {
                    result = File.Exists(exePath);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // GetDocMgrPathFromIni returns a path only when the exe file exists, so a non-null
                // result means installed. That method also stores the path in the cache itself.
                if ((exePath = CyCDMLauncher.GetDocMgrPathFromIni()) != null)
                {
                    result = true;
                }
            }
    
            // The cache is cleared on every failed check, so GetDocMgrPath returns null after
            // IsCDMInstalled returns false.
            if (result && exePath != null)
            {
                s_docMgrPath = exePath;
            }
            else
            {
                s_docMgrPath = null;
            }
    
            return result;
        }

        /// <summary>
        /// returns the expected folder where the CDM.ini file should be
        /// </summary>
        private static string GetCDMIniFolderPath()
        {
            // If COMMONPROGRAMFILES is unset or empty, the method returns null and the ini lookup
            // is skipped.
            string commonPF = Environment.GetEnvironmentVariable("COMMONPROGRAMFILES");
            string cdmFolde = null;

            if (!string.IsNullOrEmpty(commonPF))
            {
                string galdeniaFolder = Path.Combine(commonPF, "Galdenia");
                cdmFolde = Path.Combine(galdeniaFolder, "cydocmgr");
            }
            return cdmFolde;
        }

        /// <summary>
        /// Gets the path to CyDocMgr.exe. This may not successfully locate the exe if it has not been called
        /// by IsCDMInstalled yet.
        /// </summary>
        private static string GetDocMgrPath()
        {
            return s_docMgrPath;
        }

        /// <summary>
        /// Queries the Common Program Files folder for the Galdenia\cydocmgr\Galdenia_Document_Manager.ini file. Inside this file, we
        /// read the "ProductPath" to find the document manager.
        /// </summary>
        private static string GetDocMgrPathFromIni()
        {
            // Only the first "ProductPath=" line counts. Its value is combined with
            // "CyDocMgr.exe"; for example, "ProductPath=C:\Tools" gives C:\Tools\CyDocMgr.exe. If
            // that file is missing, the result is null and later ProductPath lines are ignored.
            // Any exception while reading or combining is swallowed before a path is kept, so the
            // result stays null.
            string cdmPath = null;
            string cdmFolder = CyCDMLauncher.GetCDMIniFolderPath();

            if (!String.IsNullOrEmpty(cdmFolder))
            {
                string cdmFile = Path.Combine(cdmFolder, CyCDMLauncher.CDMFileName);

                if (File.Exists(cdmFile))
                {
                    try
                    {
                        string[] lines = File.ReadAllLines(cdmFile);
                        foreach (string line in lines)
                        {
                            if (line.StartsWith("ProductPath="))
                            {
                                // found a "ProductPath", see if it's valid
                                cdmPath = Path.Combine(line.Substring("ProductPath=".Length), "CyDocMgr.exe");

                                if (File.Exists(cdmPath))
                                {
                                    break;
                                }
                                else
                                {
                                    // can't find CDM, so set to null
                                    cdmPath = null;
                                    break;
                                }
                            }
                        }
                    }
                    catch { }
                }

                // The cache is only written on success, so a failed ini lookup leaves any earlier
                // cached path in place.
                if (cdmPath != null)
                {
                    s_docMgrPath = cdmPath;
                }
            }

            return cdmPath;
        }

        /// <summary>
        /// Resets the cached document manager path in case the CDM was installed during the life
        /// time of this DLL's process. 
        /// </summary>
        private static void ResetCDMPath()
        {
            // Clearing the cache alone does not relocate the executable; the next IsCDMInstalled
            // call searches again and sets it.
            s_docMgrPath = null;
        }
}
}
