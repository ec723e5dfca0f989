/*
 * Lets a user edit a property's text in a modal syntax dialog. EditValue fills the dialog with the
 * value's string form, shows "[Read-only]" in the title when the editor was built read-only, and
 * applies Font when it has been set.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using NorleNo.Common.Base;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Gde.Symbol
{
    public class CySymParamTextEdit : UITypeEditor
    {


        Font m_font;
        bool m_isReadonly;

        public CySymParamTextEdit(bool isReadonly) 
        {
            this.m_isReadonly = isReadonly;
        }


        /////////////////////////////////////////////////////////////////////////////
        // UITypeEditor overrides; launches the editor dialog
        /////////////////////////////////////////////////////////////////////////////

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            using (CySyntaxDialog cud = new CySyntaxDialog())
            {

                cud.Text = m_isReadonly ? "Text Editor [Read-only]" : "Text Editor";
                cud.IsReadonly = this.m_isReadonly;
                // Starts as the incoming text, so any result other than OK hands back the
                // unchanged string; the caller always gets a string, not the original object.
                string editedVal = value.ToString();
                cud.DocumentText = value.ToString();
                if (this.Font != null)
                {
                    cud.DocumentFont = this.Font;
                }
                if (cud.ShowDialog() == DialogResult.OK)
                {
                    editedVal = cud.DocumentText;
                }
                return editedVal;
            }
        }

        /// <summary>
        /// Modal makes a property grid show a button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public Font Font
        {
            get { return m_font; }
            set { m_font = value; }
        }
    }
}
