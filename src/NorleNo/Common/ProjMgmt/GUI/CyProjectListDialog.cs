/*
 * Checkbox list of project paths built on the file list dialog. Both constructors drop the list's
 * second column, and the message constructor starts with every project checked. The properties
 * expose the base file-path accessors under project names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base.Dialogs;
namespace NorleNo.Common.ProjMgmt.GUI {
  public class CyProjectListDialog : CyFileListDialog {
    public CyProjectListDialog() {
      List.Columns.RemoveAt(1);
    }
    public CyProjectListDialog(String message, IEnumerable<String> projects) : base(message, projects, String.Empty) {
      List.Columns.RemoveAt(1);
      CheckAll();
    }
    #region Public Interface
    public IEnumerable<String> CheckedProjects { get { return CheckedFilePaths; } }
    public int CheckedProjectsCount { get { return CheckedFilePathsCount; } }
    public IEnumerable<String > Projects { get { return FilePaths; } }
    public int ProjectsCount { get { return FilePathsCount; } }
    #endregion
  }
} // ns
