/*
 * Prepares Actipro DotNetProjectResolver instances for editing C# files, with snippet folders,
 * mscorlib, system and user assembly references, and linked source files, all driven by a design
 * context that the wrapped provider returns per file name. The provider is passed in by the
 * constructor, its ContextChanged event is forwarded to subscribers, and it is disposed along with
 * the wrapper. The enhanced-editor interface is implemented only to claim the ".cs" extension: it
 * reports no features, and every request answers with an error through its callback.
 * CreateProjectResolver builds and fills a resolver, while UpdateProjectResolver rebuilds only the
 * references of an existing one.
 */
#region Using directives

using Galdenia.CE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Reflection;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;

using NorleNo.Common.Base;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Editors
{
    public class CyActiproCSharpWrapper : ICyEnhancedEditorSupport, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Uses CyActiproDotNetContextProvider by default; the internal constructor lets another
        /// provider be injected.
        /// </summary>
        public CyActiproCSharpWrapper() : this(new CyActiproDotNetContextProvider())
        {}

        internal CyActiproCSharpWrapper(IDralaLixContextProvider context)
        {
            // Stored without a null check; Dispose and every accessor dereference it.
            m_contextProvider = context;
        }
        #endregion //Constructors

        #region Dispose pattern
        protected virtual void Dispose(bool wasUser)
        {
            // The provider is disposed only on an explicit Dispose call, not from the finalizer,
            // where that managed object may already have been finalized.
            if (wasUser)
                m_contextProvider.Dispose();
        }
        
        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Finalizer for this object.
        /// </summary>
        ~CyActiproCSharpWrapper()
        {
            Dispose(false);
        }
        #endregion //Dispose pattern
        
        #region Events
        /// <summary>
        /// Handlers are added to and removed from the provider's event directly, so the wrapper
        /// keeps no subscriber list of its own.
        /// </summary>
        public event EventHandler ContextChanged          
        {
            add { m_contextProvider.ContextChanged += value; }
            
            remove { m_contextProvider.ContextChanged -= value; }
        }
        #endregion

        #region ICyEnhancedEditorSupport Implementation
        bool ICyEnhancedEditorSupport.IsSupportedFileExt(string ext)
        {
            // The extension must include the leading dot and is matched case-insensitively, so
            // ".CS" is accepted; a null extension gives false.
            return ".cs".Equals(ext, StringComparison.OrdinalIgnoreCase);
        }

        public CyEnhancedEditorFeatures SupportedFeatures
        {
            get { return CyEnhancedEditorFeatures.NONE; }
        }

        // None of the parsing requests is supported for C# (SupportedFeatures is NONE): each
        // answers with an error.
        static void NotSupported<T>(SynchronizationContext context, Action<CyRsltOrErr<T>> callback)
        {
            var result = new CyRsltOrErr<T>(new CyErr("Not supported for C# files."));
            // With a SynchronizationContext, the error is posted to it and delivered later;
            // without one, the callback runs synchronously before this method returns.
            if (context != null) context.Post(delegate { callback(result); }, null);
            else callback(result);
        }
        void ICyEnhancedEditorSupport.GetDeclaration(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetDefinitionSignature(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<string>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetDefinition(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback) { NotSupported(context, callback); }
        /// <summary>
        /// Both callbacks receive the error, the starting callback first.
        /// </summary>
        void ICyEnhancedEditorSupport.GetReferences(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> startingCallback, Action<CyRsltOrErr<CyReferecncesResult>> finishedCallback) { NotSupported(context, startingCallback); NotSupported(context, finishedCallback); }
        void ICyEnhancedEditorSupport.GetCompletions(CyDocumentManager mgr, CyFileLocation1 location, bool sortAlphabetical, bool includeMacros, bool excludedSystemDefines, SynchronizationContext context, Action<CyRsltOrErr<CyCompletionResults>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetSkippedRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyFileRange>>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetSemanticHighlightRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetDiagnostics(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyDiagnostic>>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetIncludeTree(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>> callback) { NotSupported(context, callback); }
        void ICyEnhancedEditorSupport.GetCodeOutline(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<CyDocumentOutline>> callback) { NotSupported(context, callback); }
        #endregion //ICyEnhancedEditorSupport Implementation

        #region Misc public accessors
        public DotNetProjectResolver CreateProjectResolver(string filename, string cachePath)
        {
            var prjResolver = new DotNetProjectResolver();
            // The design context is looked up once and reused for the reference setup below.
            var context = m_contextProvider.GetDesignContext(filename);
            prjResolver.CachePath = cachePath;
            // Snippet folders are set up before the references, and both replace whatever the new
            // resolver held.
            SetupCodeSnippets(prjResolver);
            UpdateDotNetAssemblies(context, prjResolver);
            
            return prjResolver;
        }
        
        public void UpdateProjectResolver(string fileName, DotNetProjectResolver resolver)
        {
            // The design context is looked up again by file name; the cache path and snippet
            // folders set at creation stay unchanged.
            UpdateDotNetAssemblies(fileName, resolver);
        }
        
        public string GetIndexKeyFor(string filename)
        {
            var context = m_contextProvider.GetDesignContext(filename);
            // The key comes straight from the file's design context, so files sharing a context
            // share a key.
            return context.IndexKey;
        }
        #endregion //Misc public accessors
        
        #region Private methods
        private void SetupCodeSnippets(DotNetProjectResolver prjResolver)
        {
            // Each folder is named after its resource string and lives in a subdirectory of
            // SNIPPET_LOC with that same name.
            var RES_FOLDER_COMMON = new CodeSnippetFolder(CyEditorResources.Common,
                                Path.Combine(CyFileEditor.SNIPPET_LOC, CyEditorResources.Common));
            var RES_FOLDER_CSHARP = new CodeSnippetFolder(CyEditorResources.CSharp,
                    Path.Combine(CyFileEditor.SNIPPET_LOC, CyEditorResources.CSharp));
            
            // Clearing first keeps repeated setup from adding the folders twice; the common folder
            // is listed before the C# one.
            prjResolver.CodeSnippetFolders.Clear();
            prjResolver.CodeSnippetFolders.Add(RES_FOLDER_COMMON);
            prjResolver.CodeSnippetFolders.Add(RES_FOLDER_CSHARP);
        }
        
        private void UpdateDotNetAssemblies(string fileName, DotNetProjectResolver prjResolver)
        {
            var context = m_contextProvider.GetDesignContext(fileName);
            UpdateDotNetAssemblies(context, prjResolver);
        }
        
        private void UpdateDotNetAssemblies(IDralaLixContext context, DotNetProjectResolver prjResolver)
        {
            // Existing references are cleared first, so each update replaces the reference set
            // instead of adding to it.
            CyFileEditorFactoryPlugin.ClearReferences(prjResolver);
            prjResolver.AddExternalReferenceForMSCorLib();
            
            foreach (string include in context.GetSystemIncludePaths())
            {
                prjResolver.AddExternalReferenceForSystemAssembly(include);
            }
                
            // The loaded assemblies are captured once and reused for every user include path.
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            
            foreach (var include in context.GetUserIncludePaths())
            {
                bool found_it = false;
                foreach (Assembly refAssembly in loadedAssemblies)
                {
                    try
                    {
                        // The path is compared with an exact, case-sensitive string comparison
                        // against each loaded assembly's Location, so an already-loaded assembly
                        // is referenced by its Assembly object.
                        if (refAssembly.Location == include)
                        {
                            prjResolver.AddExternalReference(refAssembly);
                            found_it = true;
                            break;
                        }
                    }
                    catch (Exception){}
                }

                // When no loaded assembly matches, the reference is added by its path.
                if (!found_it) prjResolver.AddExternalReference(include);
            }
            
            foreach (var linkedFile in context.GetLinkedFiles())
            {
                // Linked files that do not exist are skipped silently; existing ones are loaded as
                // C# source into the resolver's source project content.
                if (CyFile.Exists(linkedFile))
                {
                    prjResolver.SourceProjectContent.LoadForFile(C_SHARP_LANG, linkedFile);
                }
            }
        }
        #endregion private method

        #region Data members
        /// <summary>
        /// Set once by the constructor and used by every lookup and by Dispose.
        /// </summary>
        private readonly IDralaLixContextProvider m_contextProvider;

        /// <summary>
        /// A single static language instance is shared by all wrappers for loading linked C# files.
        /// </summary>
        public static readonly CyCSharpSyntaxLanguage C_SHARP_LANG = new CyCSharpSyntaxLanguage();
        #endregion //Data members
    }
}
