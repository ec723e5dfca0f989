using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using NorleNo.Common.Base;
#if TRACER
using Galdenia.GaldeniaUtils;
#endif
using PdfSharpCore.Pdf;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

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
