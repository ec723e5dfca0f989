using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.StreamTransform.StreamTransformFramework.postBuildSignTool;
#if TRACER
using Galdenia.GaldeniaUtils;
#endif
using PdfSharp.Pdf;
using System.Collections.Generic;
using NorleNo.Common.Compiling;
using NorleNo.Common.Base.Model;
using NorleNo.Common.ProjMgmt.Export;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Printing.BuildOutputFiles;
using NorleNo.Framework;
using NorleNo.VolatileConfig;
using CyCustomAppLauncher;
using CyTopDesign;
using CyTopDesign.Model;
using NorleNo.Common.Base.Misc;
using CyUpdateServiceWrapper;

namespace NorleNo.Common.ProjMgmt
{
    public partial class CyPrjMgr : ICyPlugin, ICyCommandTarget, ICyRfrReceivingClient, ICyAutoArchiverTester, ICyPdlDocumentationPathProvider
    {
        #region delegates

        private delegate void CheckDocDelegate();

        public delegate CyPrjMgmtFile CreatePrjMgmtFileDelegate(string canonicalName, CyBuildType buildType,
            ICyFileContainer container, out CyErr err);

        internal delegate void CyPrjMgmtValidTemplate<T>(T item);

        private delegate bool SaveDelegate(IEnumerable<ICyLoadedFile> modifiedFiles);

        #endregion
    }
}
