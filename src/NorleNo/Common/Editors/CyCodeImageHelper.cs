using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Picks the image of a code element from the code element images of the editor
    /// (SyntaxEditor.ReflectionImageList), which both the autocomplete list and the Code Explorer
    /// tree hold from index 0.
    /// </summary>
    internal class CyCodeImageHelper
    {
        const int IMG_MACRO = 0;
        const int IMG_TYPE = 1;
        const int IMG_FIELD = 2;
        const int IMG_FUNCTION = 3;
        const int IMG_KEYWORD = 4;
        const int IMG_CONSTANT = 5;
        const int IMG_OTHER = 6;
        const int IMG_VARIABLE = 7;
        const int IMG_INCLUDE = 14;
        const int IMG_PARAMETER = 15;
        const int IMG_FUNCTION_DECL = 11;
        const int IMG_GROUP = 22;

        private readonly int m_count;

        public CyCodeImageHelper(ImageList images)
        {
            m_count = images == null ? 0 : images.Images.Count;
        }

        public CyCodeImageHelper(CyTableViewBase.CyImageList images)
        {
            m_count = images == null ? 0 : images.Count;
        }

        public int GetImageIndex(CyCursorKind kind)
        {
            switch (kind)
            {
                case CyCursorKind.MacroDefinition:
                case CyCursorKind.MacroExpansion: return Checked(IMG_MACRO);
                case CyCursorKind.StructDecl:
                case CyCursorKind.UnionDecl:
                case CyCursorKind.EnumDecl:
                case CyCursorKind.TypedefDecl: return Checked(IMG_TYPE);
                case CyCursorKind.FieldDecl: return Checked(IMG_FIELD);
                case CyCursorKind.FunctionDecl: return Checked(IMG_FUNCTION);
                case CyCursorKind.NotImplemented: return Checked(IMG_KEYWORD);
                case CyCursorKind.EnumConstantDecl: return Checked(IMG_CONSTANT);
                case CyCursorKind.VarDecl: return Checked(IMG_VARIABLE);
                case CyCursorKind.ParmDecl: return Checked(IMG_PARAMETER);
                default: return Checked(IMG_OTHER);
            }
        }

        public int GetImageIndex(CyDocumentOutline.NodeType type)
        {
            switch (type)
            {
                case CyDocumentOutline.NodeType.GROUP: return Checked(IMG_GROUP);
                case CyDocumentOutline.NodeType.INCLUDE: return Checked(IMG_INCLUDE);
                case CyDocumentOutline.NodeType.MACRO: return Checked(IMG_MACRO);
                case CyDocumentOutline.NodeType.TYPE_DEF:
                case CyDocumentOutline.NodeType.STRUCT:
                case CyDocumentOutline.NodeType.UNION:
                case CyDocumentOutline.NodeType.ENUM: return Checked(IMG_TYPE);
                case CyDocumentOutline.NodeType.FIELD: return Checked(IMG_FIELD);
                case CyDocumentOutline.NodeType.CONSTANT: return Checked(IMG_CONSTANT);
                case CyDocumentOutline.NodeType.VARIABLE: return Checked(IMG_VARIABLE);
                case CyDocumentOutline.NodeType.FUNCTION_DECL: return Checked(IMG_FUNCTION_DECL);
                case CyDocumentOutline.NodeType.FUNCTION_DEF: return Checked(IMG_FUNCTION);
                case CyDocumentOutline.NodeType.PARAMETER: return Checked(IMG_PARAMETER);
                default: return Checked(IMG_OTHER);
            }
        }

        /// <summary>No image (-1) when the list is shorter than the standard set.</summary>
        private int Checked(int index)
        {
            return index < m_count ? index : -1;
        }
    }
}
