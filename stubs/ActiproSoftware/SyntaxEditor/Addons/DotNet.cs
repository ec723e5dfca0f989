// A stand-in for the Actipro library's SyntaxEditor.Addons.DotNet.Dom project resolver, written from
// this program's callers: it holds the code snippet folders, the assemblies referenced and the
// source files loaded for a .NET language's IntelliPrompt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom
{
    public class DotNetProjectResolver : IDisposable
    {
        private readonly List<string> m_references = new List<string>();

        public DotNetProjectResolver()
        {
            CodeSnippetFolders = new CodeSnippetFolderCollection();
            SourceProjectContent = new SourceProjectContent();
        }

        public string CachePath { get; set; }
        public CodeSnippetFolderCollection CodeSnippetFolders { get; }
        public SourceProjectContent SourceProjectContent { get; }
        /// <summary>The names of the assemblies referenced.</summary>
        public IEnumerable<string> ExternalReferences { get { return m_references.ToArray(); } }

        public void AddExternalReferenceForMSCorLib() { AddName(typeof(object).Assembly.GetName().Name); }
        public void AddExternalReferenceForSystemAssembly(string name) { AddName(name); }
        public void AddExternalReference(Assembly assembly) { AddName(assembly.GetName().Name); }
        public void AddExternalReference(string path) { AddName(path); }
        public void RemoveExternalReference(string name) { m_references.Remove(name); }

        private void AddName(string name) { if (!string.IsNullOrEmpty(name) && !m_references.Contains(name)) m_references.Add(name); }

        /// <summary>Deletes cache files older than a day from CachePath.</summary>
        public void PruneCache()
        {
            if (string.IsNullOrEmpty(CachePath) || !Directory.Exists(CachePath)) return;
            foreach (var f in Directory.GetFiles(CachePath))
                if (File.GetLastWriteTime(f) < DateTime.Now.AddDays(-1)) File.Delete(f);
        }

        public void Dispose() { m_references.Clear(); SourceProjectContent.Clear(); }
    }

    /// <summary>The source files whose declarations a resolver knows.</summary>
    public class SourceProjectContent
    {
        private readonly Dictionary<string, string> m_files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public IEnumerable<string> Files { get { return m_files.Keys; } }
        public void LoadForFile(SyntaxLanguage language, string path) { m_files[path] = File.ReadAllText(path); }
        public void Clear() { m_files.Clear(); }
    }
}
