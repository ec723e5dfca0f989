using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The customizer of a component: the object its customizer source (built for the project)
    /// or customizer library provides. Each Get* gives the part of the customizer API that object
    /// implements, or null.
    /// </summary>
    public class CyInstCustomizerProvider
    {
        private readonly object m_customizer;

        /// <summary>A provider for an instance without customizer.</summary>
        public CyInstCustomizerProvider()
            : this(null, CyErr.Ok)
        {
        }

        private CyInstCustomizerProvider(object customizer, CyErr error)
        {
            m_customizer = customizer;
            Error = error;
        }

        /// <summary>
        /// Loads the customizer of the component as the context's library and device choose it.
        /// A component without customizer gives a provider with HasCustomizer false.
        /// </summary>
        public static CyInstCustomizerProvider Create(string compName, CyInstBindContext context)
        {
            CyComponentMaster master = context == null || context.Library == null
                ? null : context.Library.GetComponentMaster(compName, context.ComponentSelector);
            if (master == null)
            {
                return new CyInstCustomizerProvider(null, CyErr.Ok);
            }

            CyRsltOrErr<object> rslt;
            if (master.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_SRC) && context.ComponentManager != null)
            {
                rslt = CyCustomizerLoader.GetSrcBasedCustomizer(GetOwner(context, master), new CyCompName(compName).ComponentName);
            }
            else if (master.HasRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_DLL))
            {
                rslt = CyCustomizerLoader.GetDllBasedCustomizer(master, typeof(CyCompDevCustomizerAttribute));
            }
            else
            {
                rslt = new CyRsltOrErr<object>((object)null);
            }
            return rslt.IsOk ? new CyInstCustomizerProvider(rslt.Value, CyErr.Ok) : new CyInstCustomizerProvider(null, rslt.Error);
        }

        /// <summary>
        /// The project whose folder holds the component: the design's own, or a library on its
        /// search path. Its customizer sources are built together.
        /// </summary>
        private static ICyComponentManager GetOwner(CyInstBindContext context, CyComponentMaster master)
        {
            foreach (string path in context.Library.SearchPath)
            {
                CyRsltOrErr<CyPrjMgmtProject> prj = CyPrjMgmtPrjFactory.GetAppPlugin().GetProjectInstance(path, false);
                ICyComponentManager owner = prj.IsOk ? prj.Value as ICyComponentManager : null;
                if (owner != null && CyPathUtil.MakeSlashesUniform(master.ComponentDir).StartsWith(
                    CyPathUtil.MakeSlashesUniform(owner.VirtualDirectoryName).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    return owner;
                }
            }
            return context.ComponentManager;
        }

        /// <summary>The customizer of a design-wide component, or null.</summary>
        public static ICyDWComponent_v1 GetDesignWideComponent_v1(CyCompName compName, CyInstBindContext context, CyPrjMgmtProject project)
        {
            ZalroVio.SuppressUnused(project);
            return Create(compName.ComponentName, context).m_customizer as ICyDWComponent_v1;
        }

        /// <summary>Why the customizer could not be loaded (Ok when it was, or when there is none).</summary>
        public CyErr Error { get; private set; }

        public bool HasCustomizer
        {
            get { return m_customizer != null; }
        }

        public ICyAPICustomize_v1 GetAPICustomize_v1() { return m_customizer as ICyAPICustomize_v1; }
        public ICyAPICustomize_v2 GetAPICustomize_v2() { return m_customizer as ICyAPICustomize_v2; }
        public ICyBootloadableProvider_v1 GetBootloadableProvider_v1() { return m_customizer as ICyBootloadableProvider_v1; }
        public ICyBootloaderProvider_v1 GetBootloaderProvider_v1() { return m_customizer as ICyBootloaderProvider_v1; }
        public ICyContextMenuItemProvider_v1 GetContextMenuItemProvider_v1() { return m_customizer as ICyContextMenuItemProvider_v1; }
        public ICyDRCProvider_v1 GetDRCProvider_v1() { return m_customizer as ICyDRCProvider_v1; }
        public ICyExprEval_v1 GetExprEval_v1() { return m_customizer as ICyExprEval_v1; }
        public ICyExprEval_v2 GetExprEval_v2() { return m_customizer as ICyExprEval_v2; }
        public ICyExprEval_v3 GetExprEval_v3() { return m_customizer as ICyExprEval_v3; }
        public ICyLibraryCustomize_v1 GetLibraryCustomize_v1() { return m_customizer as ICyLibraryCustomize_v1; }
        public ICyParamEditHook_v1 GetParamEditHook_v1() { return m_customizer as ICyParamEditHook_v1; }
        public ICyPropertyBundleProvider_v1 GetPropertyBundleProvider_v1() { return m_customizer as ICyPropertyBundleProvider_v1; }
        public ICyVerilogCustomize_v1 GetVerilogCustomize_v1() { return m_customizer as ICyVerilogCustomize_v1; }
    }
}
