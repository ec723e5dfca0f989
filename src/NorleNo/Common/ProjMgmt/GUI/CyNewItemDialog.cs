/*
 * Lets the user pick an item template from a table and enter a name, then creates that item on
 * disk in a file container and adds it to the container. The constructor swaps a placeholder panel
 * for the template table and wires two events: picking a template refills the name box with a
 * default or with the user's own base name, and typing marks the name as user-entered. On an OK
 * close, the static CreateNewItem checks the name and extension, matches a template to the
 * requested type and extension, asks before replacing an existing file, creates the file and adds
 * it to the container; any error keeps the dialog open. CreateNewItem and the static
 * GenerateDefaultName take the container and template list as arguments, so they also work without
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyNewItemDialog : CyDialog
    {
        /// <summary>
        /// The table the user picks from; it replaces m_placeHolder at construction, and its
        /// SelectedTemplate drives the OK button, the name box and item creation.
        /// </summary>
        private CyTemplateTableView<ICyItemListViewItem> m_templates;
        private ICyFileContainer m_container;
        /// <summary>
        /// Once set, switching templates keeps the user's typed base name instead of generating a
        /// default; it is never reset to false after construction.
        /// </summary>
        private bool m_userTypedName;
        /// <summary>
        /// The last text typed while the box had focus; only its name without extension is reused
        /// when the template changes.
        /// </summary>
        private string m_userEnteredName;

        private IContainer components = null;
        private CyCancelButton cyCancelButton1;
        private CyOkButton cyOkButton1;
        private GroupBox groupBox1;
        private Label m_itemNameLabel;
        private TextBox m_itemNameTextBox;
        private Panel m_placeHolder;

        /// <summary>
        /// The container supplies the title suffix, the directory where new files are written and
        /// the project used for default names.
        /// </summary>
        public CyNewItemDialog(ICyFileContainer container)
        {
            this.InitializeComponent();

            this.AddHelp(@"understanding_norleno/framework/New_Item.htm");

            this.Text += " - " + container.DisplayName;

            // swap table of templates in place of the place holder panel
            m_templates = new CyTemplateTableView<ICyItemListViewItem>();
            // The table takes the placeholder's bounds and anchoring, so it fills and resizes with
            // the area the layout reserved for it.
            m_templates.Bounds = m_placeHolder.Bounds;
            m_templates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Only the placeholder's layout was needed, so it is removed and disposed.
            base.Controls.Remove(m_placeHolder);
            m_placeHolder.Dispose();
            base.Controls.Add(m_templates);
            
            // end of swap table of templates in place of the place holder panel

            m_container = container;
            m_userTypedName = false;

            m_templates.SelectedTemplateChanged += m_templates_SelectedTemplateChanged;
            m_itemNameTextBox.TextChanged += m_itemNameTextBox_TextChanged;

            // Sets the starting state; with no template selected, the OK button and the name box
            // both stay disabled.
            UpdateAll();
        }

        /// <summary>
        /// Adding a template does not call UpdateAll here; the controls refresh only when the table
        /// raises SelectedTemplateChanged.
        /// </summary>
        public void AddTemplate(ICyItemListViewItem itemTemplate)
        {
            m_templates.AddTemplate(itemTemplate);
        }

        private void UpdateAll()
        {
            UpdateOkButton();
            UpdateNameTextBox();
        }

        private void UpdateNameTextBox()
        {
            // The box is disabled both when nothing is selected and when the selected template has
            // a fixed name.
            if (m_templates.SelectedTemplate == null || m_templates.SelectedTemplate.CanBeRenamed == false)
            {
                m_itemNameTextBox.Enabled = false;
            }
            else
            {
                m_itemNameTextBox.Enabled = true;
            }
        }

        private void UpdateOkButton()
        {
            // OK needs a selection because OnFormClosing reads SelectedTemplate.TemplateType.
            cyOkButton1.Enabled = m_templates.SelectedTemplate != null;
        }

        void m_itemNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only edits made while the box has focus count as typing, so text set in code by
            // m_templates_SelectedTemplateChanged does not usually mark the name as user-entered.
            if (m_itemNameTextBox.Focused)
            {
                m_userTypedName = true;
                m_userEnteredName = m_itemNameTextBox.Text;
            }
        }

        private void m_templates_SelectedTemplateChanged(object sender, EventArgs e)
        {
            var selectedTemplate = m_templates.SelectedTemplate;
            if (selectedTemplate != null)
            {
                // A fixed-name template always gets its default name. A renamable one keeps the
                // typed base name with the template's extension, e.g. typed 'foo.c' with name
                // template 'x.h' gives 'foo.h'.
                if (selectedTemplate.CanBeRenamed == false || m_userTypedName == false)
                {
                    m_itemNameTextBox.Text = GenerateDefaultName(selectedTemplate, m_container);
                }
                else
                {
                    m_itemNameTextBox.Text = Path.GetFileNameWithoutExtension(m_userEnteredName) + Path.GetExtension(selectedTemplate.NameTemplate);
                }
            }

            // Runs even when the selection becomes null, so the OK button and the name box are
            // disabled again.
            UpdateAll();
        }

        /// <summary>
        /// For UseParentName templates, the name is the project's display name, or the current
        /// workspace's when the container has no project, plus the template's extension, e.g.
        /// project 'Blinky' and 'x.c' give 'Blinky.c'. Otherwise it is the name template itself.
        /// Only renamable names then go through GetSpecificName.
        /// </summary>
        private static string GenerateDefaultName(ICyItemListViewItem selectedTemplate, ICyFileContainer container)
        {
            String defaultName;
            if (selectedTemplate.UseParentName)
            {
                CyPrjMgmtProject project = container.Project;
                defaultName = project != null ? project.DisplayName : CyPrjMgr.GetAppPlugin().CurrentWrkspc.DisplayName;
                defaultName += Path.GetExtension(selectedTemplate.NameTemplate);
            }
            else
            {
                defaultName = selectedTemplate.NameTemplate;
            }

            if (selectedTemplate.CanBeRenamed)
            {
                return GetSpecificName(defaultName, container.VirtualDirectoryName);
            }

            return defaultName;
        }

        /// <summary>
        /// Replaces the text between the first and last '#' with the first counter from 1 whose
        /// name is not yet a file in the container's directory, padded to two digits below 10. For
        /// example, 'main#.c' gives 'main01.c', or 'main02.c' if that file exists, and 'main10.c'
        /// after nine taken names. Names without '#' come back unchanged.
        /// </summary>
        private static string GetSpecificName(string nameTemplate, String containerVirtualDirectoryName)
        {
            String name = String.Empty;
            String suggestedName = nameTemplate;
            if (suggestedName.Contains("#"))
            {
                var parts = suggestedName.Split('#');
                var end = parts[parts.Length - 1];
                var first = parts[0];
                for (int i = 1; ; i++)
                {
                    name = first + (i < 10 ? "0" + i.ToString() : i.ToString()) + end;
                    
                    if (File.Exists(Path.Combine(containerVirtualDirectoryName, name)) == false)
                    {
                        return name;
                    }
                }

            }

            return suggestedName;
        }

        /// <summary>
        /// Only an OK close creates the item, and setting e.Cancel on error keeps the dialog open
        /// so the name can be corrected. A Cancel close skips every check.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                CyAutoPmNewItemInfo info = new CyAutoPmNewItemInfo(m_itemNameTextBox.Text, m_templates.SelectedTemplate.TemplateType);

                CyPrjMgmtFile createdItem;
                CyErr err = CreateNewItem(info, m_container, m_templates, out createdItem);
                e.Cancel = err.IsNotOk;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs three name checks in order (generic file name, reserved extension, project item
        /// name), then the template lookup, and returns the first failing error after reporting it
        /// through prj. The file is set only by the template's CreateNewItem; every earlier return
        /// leaves it null.
        /// </summary>
        internal static CyErr CreateNewItem(CyAutoPmNewItemInfo info, ICyFileContainer container, System.Collections.Generic.IEnumerable<ICyItemListViewItem> templates, out CyPrjMgmtFile file)
        {
            file = null;
            CyErr err = CyFile.IsValidName(info.Name);
            if (err.IsNotOk)
            {
                prj.InvalidName(CyApp.GetCurrentApp().MessageManager, info.Name, err.Message);
                return err;
            }

            String ext = Path.GetExtension(info.Name);
            err = CyFile.IsValidNewItemExtention(ext);
            if (err.IsNotOk)
            {
                prj.ReservedItemExtention(CyApp.GetCurrentApp().MessageManager, ext, err.Message);
                return err;
            }

            err = CyPrjMgmtItem.IsValidName(info.Name);
            if (err.IsNotOk)
            {
                prj.InvalidName(CyApp.GetCurrentApp().MessageManager, info.Name, err.Message);
                return err;
            }

            // The template is chosen by type; the extension is used only to reject names whose
            // extension belongs to other templates.
            var result = GetTemplateForType(info.FileType, ext, templates);
            if (result.IsNotOk)
            {
                return result.Error;
            }

            ICyItemListViewItem template = result.Value;

            // if a file with the new name already exists in the target directory then we
            // must first delete the file so that it doesn't just get overwritten - if the
            // existing file is actually a CyPrjMgmtFile for this container then we must
            // first remove the file from the container as well - otherwise the project won't
            // know the file was a new item and won't add it to the project
            String filename = Path.Combine(container.VirtualDirectoryName, info.Name);
            
            if (File.Exists(filename))
            {
                var result2 = prj.FileAlreadyExistsOverwrite(CyApp.CurrentMsgMgr, info.Name, filename);
                if (result2 == CyStsMsgDisp.CyDialogResult.OK)
                {
                    CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
                    CyPrjMgmtFile existingVirtFile = mgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(filename).Value, false);

                    err = CyFile.Delete(filename);
                    if (err.IsNotOk)
                    {
                        prj.PermissionDenied(CyApp.CurrentMsgMgr, info.Name, err.Message);
                        return err;
                    }

                    // The project entry is removed from its parent only after the disk delete
                    // succeeds; if the delete fails, the entry stays.
                    if (existingVirtFile != null)
                    {
                        existingVirtFile.Parent.RemoveItem(existingVirtFile);
                    }
                }
                else
                {
                    // Declining to overwrite returns CyErr.Ok with the file still null, and
                    // OnFormClosing then lets the dialog close.
                    return CyErr.Ok;
                }
            }

            // create the new item in the actual file system
            template.CreateNewItem(filename, template.TemplateType, out file, out err);
            if (err.IsNotOk)
            {
                // On failure, the template's changes are undone, the error is reported, and any
                // log text is written to the log file.
                template.CleanUpChanges();

                prj.ItemCreationFailed(CyApp.CurrentMsgMgr, filename, err.Message, System.Windows.Forms.Application.ProductName);
                if (!String.IsNullOrEmpty(err.LogText)) CyApp.CurrentLogFileMsgMgr.WriteLine(err.LogText);
                return err;
            }

            // create cyprjmgmtfile and add it to container
            err = container.AddOrReplaceFile(file);
            if (err.IsNotOk)
            {
                // Undoes the template's changes as in the creation failure above.
                template.CleanUpChanges();

                prj.CannotAdd(CyApp.CurrentMsgMgr, file.VirtualName, err.Message);
                return err;
            }

            return err;
        }

        /// <summary>
        /// Gives callers a default name for a template type without the dialog. No extension is
        /// passed, so only the type lookup can fail.
        /// </summary>
        internal static CyRsltOrErr<string> GenerateDefaultName(CyAutoPmTplType fileType, ICyFileContainer container, System.Collections.Generic.IEnumerable<ICyItemListViewItem> templates)
        {
            var result = GetTemplateForType(fileType, null, templates);
            if (result.IsOk)
            {
                string resultString = GenerateDefaultName(result.Value, container);
                return new CyRsltOrErr<string>(resultString);
            }

            return new CyRsltOrErr<string>(result.Error);
        }

        /// <summary>
        /// Picks the first template whose TemplateType matches. With an extension, it gathers the
        /// templates that use that extension; if the chosen one is not among them, the name is
        /// rejected. The exception is the Empty type, which is rejected only when a fixed-name
        /// template claims the extension. For example, an Empty choice named 'a.c' passes if every
        /// '.c' template is renamable. If no template uses the extension, the list is empty and the
        /// choice stands.
        /// </summary>
        private static CyRsltOrErr<ICyItemListViewItem> GetTemplateForType(CyAutoPmTplType fileType, string ext, IEnumerable<ICyItemListViewItem> templates)
        {
            ICyItemListViewItem template = null;
            foreach (var item in templates)
            {
                if (item.TemplateType == fileType)
                {
                    template = item;
                    break;
                }
            }

            if (template == null)
            {
                return new CyRsltOrErr<ICyItemListViewItem>(new CyErr("Unable to find new item template for type '{0}'.", fileType));
            }

            if (!String.IsNullOrEmpty(ext))
            {
                var templateList = new List<ICyItemListViewItem>();
                foreach (var t in templates)
                {
                    if (t.FileExtension == ext)
                    {
                        templateList.Add(t);
                    }
                }

                if (!(templateList.Contains(template)))
                {
                    foreach (var t in templateList)
                    {
                        if (template.TemplateType == CyAutoPmTplType.Empty)
                        {
                            if (t.CanBeRenamed)
                            {
                                continue;
                            }
                            else
                            {
                                prj.WrongTemplateChosen(CyApp.CurrentMsgMgr, ext, template.TemplateType.ToString(), t.TemplateType.ToString());
                                CyErr badTemplateTypeErr_1 = new CyErr("You have chosen the wrong file extension for the chosen template. Please use the correct template or change the extension.");
                                return new CyRsltOrErr<ICyItemListViewItem>(badTemplateTypeErr_1);
                            }
                        }
                        else
                        {
                            prj.WrongTemplateChosen(CyApp.CurrentMsgMgr, ext, template.TemplateType.ToString(), t.TemplateType.ToString());
                            CyErr badTemplateTypeErr_2 = new CyErr("You have chosen the wrong file extension for the chosen template. Please use the correct template or change the extension.");
                            return new CyRsltOrErr<ICyItemListViewItem>(badTemplateTypeErr_2);
                        }
                    }
                }
            }

            return new CyRsltOrErr<ICyItemListViewItem>(template);
        }

        /// <summary>
        /// Disposes the components container only on explicit disposal; the template table sits in
        /// Controls, so the base form disposal covers it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// m_placeHolder only reserves the area that the constructor fills with the template table.
        /// AcceptButton and CancelButton map Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.cyCancelButton1 = new CyCancelButton();
            this.cyOkButton1 = new CyOkButton();
            this.groupBox1 = new GroupBox();
            this.m_itemNameLabel = new Label();
            this.m_itemNameTextBox = new TextBox();
            this.m_placeHolder = new Panel();
            this.SuspendLayout();
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(510, 395);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 28);
            this.cyCancelButton1.TabIndex = 0;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = DialogResult.OK;
            this.cyOkButton1.FlatStyle = FlatStyle.System;
            this.cyOkButton1.Location = new Point(404, 395);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Location = new Point(12, 387);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(598, 2);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // m_itemNameLabel
            // 
            this.m_itemNameLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_itemNameLabel.AutoSize = true;
            this.m_itemNameLabel.Location = new Point(12, 350);
            this.m_itemNameLabel.Name = "m_itemNameLabel";
            this.m_itemNameLabel.Size = new Size(49, 17);
            this.m_itemNameLabel.TabIndex = 3;
            this.m_itemNameLabel.Text = "Name:";
            // 
            // m_itemNameTextBox
            // 
            this.m_itemNameTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_itemNameTextBox.Location = new Point(81, 347);
            this.m_itemNameTextBox.Name = "m_itemNameTextBox";
            this.m_itemNameTextBox.Size = new Size(529, 22);
            this.m_itemNameTextBox.TabIndex = 4;
            // 
            // m_placeHolder
            // 
            this.m_placeHolder.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_placeHolder.Location = new Point(12, 12);
            this.m_placeHolder.Name = "m_placeHolder";
            this.m_placeHolder.Size = new Size(598, 317);
            this.m_placeHolder.TabIndex = 5;
            // 
            // CyNewItemDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new Size(622, 435);
            this.Controls.Add(this.m_placeHolder);
            this.Controls.Add(this.m_itemNameTextBox);
            this.Controls.Add(this.m_itemNameLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.cyCancelButton1);
            this.MinimumSize = new Size(245, 225);
            this.Name = "CyNewItemDialog";
            this.Text = "New Item";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
