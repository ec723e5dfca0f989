/*
 * Declares a searchable source for find and replace, with a name, its LookIn value, flags for
 * bookmarking and filtering, and a custom control.
 */
using System;
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using System.Windows.Forms;
using System.CodeDom.Compiler;

namespace NorleNo.Framework
{
    public interface ICyFindReplaceModule
    {
        string Name { get; }

        CyAutoFwkFindLookIn LookIn { get; }

        bool BookmarkValid { get; }

        bool ValidToFilter { get; }

        bool IsValid(CyAutoFwkFindReplaceState state);

        /// <summary>
        /// Yields the documents to search for the given find settings, as ICyFindReplaceDoc
        /// instances.
        /// </summary>
        IEnumerable<ICyFindReplaceDoc> GetFiles(CyAutoFwkFindInfo args);

        Control GetCustomControl();

        /// <summary>
        /// The module will raise and event if it becomes dirty
        /// </summary>
        event EventHandler ModuleDirty;
    }

}
