using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
    /// <summary>
    /// Creates and opens the documents of one kind of file (see WellaTo.RegisterEditorFactory and
    /// CyEditorFactoryMaster, which picks the factory by file extension).
    /// </summary>
    public interface ICyEditorFactory : IDisposable
    {
        /// <summary>Name of the kind of file handled, shown in the open-file filter.</summary>
        string FileTypeHandled { get; }

        /// <summary>Extensions handled, with their dot (".c").</summary>
        IEnumerable<string> Extensions { get; }

        /// <summary>Raised when <see cref="Extensions"/> changes.</summary>
        event EventHandler ExtensionsHandledChanged;

        /// <summary>Whether <see cref="Filter"/> takes part in the default open-file filter.</summary>
        bool ProvidesDefaultFilter { get; }

        /// <summary>Open-file dialog filter of this factory.</summary>
        string Filter { get; }

        bool SupportsFindReplace { get; }

        /// <summary>A document that find/replace in files can search without opening an editor.</summary>
        ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName);

        bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err);

        bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err);

        ICyDocument NewFile(string filename, string canonicalName, out CyErr err);
    }
}
