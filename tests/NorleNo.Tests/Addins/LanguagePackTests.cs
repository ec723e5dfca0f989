/*
 * Two tests drive the Language Support page of the Options dialog through its controls. One forces
 * German and confirms with OK. The other first saves German, then presses Reset and Cancel. Both
 * read the datasheet language before they start and, in finally, write it back and save, so the
 * shared program keeps its previous language whatever an assertion does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Library.Properties;
using NorleNo.Framework;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Addins
{
    // The installed language pack (registry entry, Datasheets/<language> folder) is offered on
    // Tools > Options > Language Support; choosing it makes it the datasheet language.
    [Collection("Shell")]
    public class LanguagePackTests
    {
        private readonly ShellFixture m_shell;
        public LanguagePackTests(ShellFixture shell) { m_shell = shell; }

        [Fact]
        public void TheInstalledPackIsChosenOnTheLanguageSupportPage()
        {
            CyLanguageSettings settings = CyApp.AquireSettings<CyLanguageSettings>();
            string before = settings.DatasheetLanguage;
            try
            {
                // The lambda receives the opened options dialog. The Language Support node must
                // have exactly one child page, and selecting that page brings its controls into
                // the dialog.
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    TreeNode page = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Language Support").Nodes.Cast<TreeNode>().Single();
                    tree.SelectedNode = page;
                    // Descendants is taken after the page is selected, so the page's radio
                    // buttons, combo box and buttons are among the controls found.
                    Control[] controls = ShellFixture.Descendants(dialog).ToArray();
                    controls.OfType<RadioButton>().Single(r => r.Text == "Force Language:").Checked = true;
                    // The language list is found by its data source type, a list of code/name
                    // pairs. SelectedValue is then set to the code "de", not to the display name.
                    ComboBox languages = controls.OfType<ComboBox>().Single(c => c.DataSource is List<KeyValuePair<string, string>>);
                    Assert.Contains(new KeyValuePair<string, string>("de", "German"), (List<KeyValuePair<string, string>>)languages.DataSource);
                    languages.SelectedValue = "de";
                    controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                // OK must store the choice both in the settings object and in the plugin's current
                // datasheet language.
                Assert.Equal("de", settings.DatasheetLanguage);
                Assert.Equal("de", CyLanguagePlugin.DatasheetLanguage);
            }
            finally
            {
                settings.DatasheetLanguage = before;
                settings.Save();
            }
        }

        [Fact]
        public void ResetThenCancelKeepsTheChosenLanguage()
        {
            CyLanguageSettings settings = CyApp.AquireSettings<CyLanguageSettings>();
            string before = settings.DatasheetLanguage;
            try
            {
                // German is saved first so that Reset has a non-default choice to clear.
                settings.DatasheetLanguage = "de";
                settings.Save();
                m_shell.WithDialog<CyOptionsDialog>(() => m_shell.Framework.RaiseCommand(CyCommandIDs.ToolsOptions), dialog =>
                {
                    TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Language Support").Nodes.Cast<TreeNode>().Single();
                    Control[] controls = ShellFixture.Descendants(dialog).ToArray();
                    // Reset changes only the page: the radio button moves to Use Locale, and
                    // Cancel then discards that change.
                    controls.OfType<Button>().Single(b => b.Text == "Reset").PerformClick();
                    Assert.True(controls.OfType<RadioButton>().Single(r => r.Text == "Use Locale (default)").Checked);
                    controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
                });
                Assert.Equal("de", CyLanguagePlugin.DatasheetLanguage);
                // Reload rereads the stored settings, so the value still being German shows that
                // Cancel saved nothing.
                settings.Reload();
                Assert.Equal("de", settings.DatasheetLanguage);
            }
            finally
            {
                settings.DatasheetLanguage = before;
                settings.Save();
            }
        }
    }
}
