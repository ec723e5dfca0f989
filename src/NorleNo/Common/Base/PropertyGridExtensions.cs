/*
 * Adds PropertyGrid helpers: a depth-first walk over all grid items, and reading or changing the
 * description pane height and label column width. The pane height and column width are not public,
 * so those helpers use reflection. They rely on the internal names DocComment, userSized,
 * gridView, labelWidth and MoveSplitterTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public static class PropertyGridExtensions
    {
        /// <summary>
        /// Traverses all the grid items of the property grid, starting from its root item.
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static IEnumerable<GridItem> EnumerateAllItems(this PropertyGrid grid)
        {
            if (grid != null)
            {
                // Climbs from the selected item to the root, so every category is visited and not
                // only the selected branch.
                GridItem root = grid.SelectedGridItem;
                while (root != null && root.Parent != null)
                {
                    root = root.Parent;
                }


                // With nothing selected, root is null and the item overload yields nothing.
                foreach (GridItem item in root.EnumerateAllItems())
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<GridItem> EnumerateAllItems(this GridItem item)
        {
            if (item != null)
            {
                // Each parent comes before its children, depth-first.
                yield return item;

                foreach (GridItem child in item.GridItems)
                {
                    foreach (GridItem gi in child.EnumerateAllItems())
                    {
                        yield return gi;
                    }
                }
            }
        }

        public static void ChangeDescriptionHeight(this PropertyGrid grid, int height)
        {
            if (grid == null)
            {
                return;
            }
            
            //loop through the items in the property grid goo until we find the one for the docs, and then change the height
            foreach (Control c in grid.Controls)
            {
                // Matched by type name, because the pane's type is not public.
                if (c.GetType().Name == "DocComment")
                {
                    // Sets the private userSized flag on the pane's base type, then assigns the
                    // height.
                    var userSizePerm = c.GetType().BaseType.GetField("userSized", BindingFlags.NonPublic | BindingFlags.Instance);
                    userSizePerm.SetValue(c, true);

                    c.Height = height;
                    break;
                }
            }
        }

        public static int GetLabelColumnWidth(this PropertyGrid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            // Unlike SetLabelColumnWidth, a failed lookup here throws instead of returning
            // quietly.
            var view = (Control)grid.GetType().GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
            if (view==null)
            {
                throw new Exception("unable to access gridView");
            }

            var labelWidthField = view.GetType().GetField("labelWidth", BindingFlags.NonPublic | BindingFlags.Instance);
            if (labelWidthField == null)
            {
                throw new Exception("unable to access labelWidth");
            }

            return (int)labelWidthField.GetValue(view);
        }

        public static void SetLabelColumnWidth(this PropertyGrid grid, int width)
        {
            if (grid == null)
            {
                return;
            }

            var field = grid.GetType().GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
            {
                return;
            }

            // The GridView class is internal
            var view = field.GetValue(grid) as Control;
            if (view == null)
            {
                return;
            }

            var type = view.GetType();
            // Each missing piece makes the method return silently, so on a framework without these
            // members the call does nothing.
            var method = type.GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }

            method.Invoke(view, new object[] { width });
        }
    }
}
