/*
 * Builds the entries a user can pick from when writing expressions: operators, macros, functions,
 * parameters, document properties, enumerations and predefined types. Each entry is a
 * CyExprOption, whose fields are all readonly and set once. It holds a category path, an icon, the
 * text shown, the text used, a description and a visible flag. The constructor is protected, so
 * outside subclasses options come only from the static factory methods. Each factory fixes the
 * top-level category name and icon for its kind, and may add deeper category levels from its
 * arguments. The icons are read once from the SyntaxEditor reflection image list into static
 * fields when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// One level of an option's category path, pairing a group name with the icon shown for that
    /// group.
    /// </summary>
    public class CyExprCategory
    {
        public readonly string Name;
        public readonly Image Image;

        /// <summary>
        /// Nothing is checked here, so a null name or image is stored as given.
        /// </summary>
        public CyExprCategory(string name, Image image)
        {
            Name = name;
            Image = image;
        }
    }

    public class CyExprOption
    {
        //////////////////////////////////////////////////////////////////////////////////
        // Cached images for commonly shared values

        private static readonly Image IMAGE_OPERATOR = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[20],
                                      IMAGE_MACRO = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[3],
                                      IMAGE_FUNCTION = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[15],
                                      IMAGE_VARIABLE = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[11],
                                      IMAGE_ENUM = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[38],
                                      IMAGE_ENUM_ITEM = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[50],
                                      IMAGE_TYPE = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList.Images[51];

        //////////////////////////////////////////////////////////////////////////////////
        // Ctor
        public readonly ReadOnlyCollection<CyExprCategory> Categories;
        /// <summary>
        /// Icon for the option itself. It can be null: operator options pass null and carry icons
        /// only on their categories.
        /// </summary>
        public readonly Image Image;
        /// <summary>
        /// DisplayText and Text are separate fields so that an option can show a label that differs
        /// from its text. Six of the nine factories pass the same string to both, and only the
        /// operator and the two function factories take them separately.
        /// </summary>
        public readonly string DisplayText, Text, Description;
        /// <summary>
        /// Every factory defaults this to true except CreateDocPropOption, which defaults it to
        /// false.
        /// </summary>
        public readonly bool Visible;

        /// <summary>
        /// Protected, so new kinds of option are built by the static factories below or by
        /// subclasses.
        /// </summary>
        protected CyExprOption(IList<CyExprCategory> categories, Image image, string displayText, string text, string description, bool visible)
        {
            // ReadOnlyCollection wraps the list instead of copying it, so later changes to that
            // list would show through. Every factory here passes a freshly built list or array, so
            // no other code holds a reference to it. The first element is the top-level group and
            // each later element narrows it.
            Categories = new ReadOnlyCollection<CyExprCategory>(categories);
            Image = image;
            DisplayText = displayText;
            Text = text;
            Description = description;
            Visible = visible;
        }

        //////////////////////////////////////////////////////////////////////////////////

        public enum CyOperatorType
        {
            ARITHMETIC,
            BITWISE,
            COMPARISON,
            LOGICAL,
            OTHER
        }

        /// <summary>
        /// Builds a two-level path: the fixed "[Operators]" group, then a group chosen by type.
        /// Every level uses the operator icon while the option's own Image stays null.
        /// </summary>
        public static CyExprOption CreateOperatorOption(string displayText,
                                                        string text,
                                                        string description,
                                                        CyOperatorType type,
                                                        bool visible = true)
        {
            CyExprCategory category;

            // Example: type COMPARISON gives the path ["[Operators]", "Comparison"], and BITWISE
            // gives ["[Operators]", "Bit-wise"].
            switch (type)
            {
                case CyOperatorType.ARITHMETIC:
                    category = new CyExprCategory("Arithmetic", IMAGE_OPERATOR);
                    break;
                case CyOperatorType.BITWISE:
                    category = new CyExprCategory("Bit-wise", IMAGE_OPERATOR);
                    break;
                case CyOperatorType.COMPARISON:
                    category = new CyExprCategory("Comparison", IMAGE_OPERATOR);
                    break;
                case CyOperatorType.LOGICAL:
                    category = new CyExprCategory("Logical", IMAGE_OPERATOR);
                    break;
                case CyOperatorType.OTHER:
                    category = new CyExprCategory("Other", IMAGE_OPERATOR);
                    break;
                // A value outside the declared members, such as an int cast to CyOperatorType,
                // lands in "Other" just as OTHER does.
                default:
                    category = new CyExprCategory("Other", IMAGE_OPERATOR);
                    break;
            }

            return new CyExprOption(new List<CyExprCategory> { new CyExprCategory("[Operators]", IMAGE_OPERATOR), category },
                                    null,
                                    displayText,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreateMacroOption(string text,
                                                      string description,
                                                      bool visible = true)
        {
            // A macro shows and uses the same string, so one text argument fills both DisplayText
            // and Text.
            return new CyExprOption(new[] { new CyExprCategory("Macros", IMAGE_MACRO) },
                                    IMAGE_MACRO,
                                    text,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreateCustomFunctionOption(string displayText,
                                                               string text,
                                                               string description,
                                                               bool visible = true)
        {
            // Custom functions sit in a single flat "Functions" group. Unlike macros, they take a
            // separate display text.
            return new CyExprOption(new[] { new CyExprCategory("Functions", IMAGE_FUNCTION) },
                                    IMAGE_FUNCTION,
                                    displayText,
                                    text,
                                    description,
                                    visible);
        }

        /// <summary>
        /// Predefined functions get two levels, "Functions (Predefined)" then the caller's
        /// subCategory. This keeps them apart from custom functions in the same "Functions" icon
        /// family.
        /// </summary>
        public static CyExprOption CreatePredefinedFunctionOption(string subCategory,
                                                                   string displayText,
                                                                   string text,
                                                                   string description,
                                                                   bool visible = true)
        {
            // subCategory becomes the second level's name as given, with no check for null or
            // empty.
            return new CyExprOption(new List<CyExprCategory> { new CyExprCategory("Functions (Predefined)", IMAGE_FUNCTION),
                                                               new CyExprCategory(subCategory, IMAGE_FUNCTION) },
                                    IMAGE_FUNCTION,
                                    displayText,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreateParameterOption(string text,
                                                          string description,
                                                          bool visible = true)
        {
            // Parameters share the variable icon with document properties but go under their own
            // "Parameters" group.
            return new CyExprOption(new[] { new CyExprCategory("Parameters", IMAGE_VARIABLE) },
                                    IMAGE_VARIABLE,
                                    text,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreateDocPropOption(string text,
                                                          string description,
                                                          bool visible = false)
        {
            // Document properties are the one kind hidden by default; a caller must pass visible:
            // true to show one.
            return new CyExprOption(new[] { new CyExprCategory("Document Properties", IMAGE_VARIABLE) },
                                    IMAGE_VARIABLE,
                                    text,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreateMyEnumOption(string enumSet,
                                                      string enumName,
                                                      string description,
                                                      bool visible = true)
        {
            // The two category levels use the enum icon while the option itself uses the enum-item
            // icon. This marks the groups as enumerations and the entry as one member of them.
            // enumName serves as both display text and text.
            return new CyExprOption(new List<CyExprCategory> { new CyExprCategory("Enumerations", IMAGE_ENUM),
                                                               new CyExprCategory(enumSet, IMAGE_ENUM) },
                                    IMAGE_ENUM_ITEM,
                                    enumName,
                                    enumName,
                                    description,
                                    visible);
        }

        /// <summary>
        /// External enumerations get a four-level path built from the component name: "Enumerations
        /// (External)", then compName.BaseName, then compName.DottedVersion, then enumSet. Enums of
        /// the same name from different components or versions therefore land in separate groups.
        /// </summary>
        public static CyExprOption CreateExternalEnumOption(Base.CyCompName compName,
                                                             string enumSet,
                                                             string enumName,
                                                             string description,
                                                             bool visible = true)
        {
            // The levels are read from compName in order, base name before version, so the version
            // groups nest under each component name.
            return new CyExprOption(new List<CyExprCategory> { new CyExprCategory("Enumerations (External)", IMAGE_ENUM),
                                                               new CyExprCategory(compName.BaseName, IMAGE_ENUM),
                                                               new CyExprCategory(compName.DottedVersion, IMAGE_ENUM),
                                                               new CyExprCategory(enumSet, IMAGE_ENUM) },
                                    IMAGE_ENUM_ITEM,
                                    enumName,
                                    enumName,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////

        public static CyExprOption CreatePredefinedTypeOption(string text,
                                                               string description,
                                                               bool visible = true)
        {
            // Predefined types form one flat group, and the type icon marks both the group and
            // each entry.
            return new CyExprOption(new[] { new CyExprCategory("Predefined Types", IMAGE_TYPE) },
                                    IMAGE_TYPE,
                                    text,
                                    text,
                                    description,
                                    visible);
        }

        //////////////////////////////////////////////////////////////////////////////////
    }
}
