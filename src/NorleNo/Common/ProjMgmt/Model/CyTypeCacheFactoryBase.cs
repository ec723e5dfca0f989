/*
 * Abstract plugin base for factories that create project and design type caches from an
 * ICyComponentManager. Every subclass reports the same fixed GUID in its plugin info. GetAppPlugin
 * looks up that GUID's string in the current app's DataRepository. It returns the registered
 * instance, or null when there is no app, no entry, or an entry of another type.
 */
using System;
using System.Reflection;
using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
	public abstract class CyTypeCacheFactoryBase : ICyPlugin
	{
		private static Guid m_guid = new Guid("7440D844-2F01-4005-8925-0BA1D96B3D9F");

		private CyPluginInfo m_info;

		protected CyTypeCacheFactoryBase()
		{
			this.m_info = new CyPluginInfo(this.GetType(), m_guid,
			CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(this.GetType())),
			"TypeCache Factory",
			"Galdenia Semiconductor",
			"The TypeCache Factory is used to retrieve instances of TypeCaches.");
		}

		public CyPluginInfo PluginInfo
		{
			get { return m_info; }
		}
		
		public abstract ICyProjectTypeCache CreateProjectTypeCache(ICyComponentManager project);
		public abstract IDralaLixTypeCache CreateDesignTypeCache(ICyComponentManager project);
		
		public virtual void Init(WellaTo framework) {}
		public virtual void PostPluginsLoadedInit() {}
		public virtual CyClosingResult Closing()
		{
			return CyClosingResult.CyDoClose;
		}
		public virtual void Closed() { }
		
		public static CyTypeCacheFactoryBase GetAppPlugin()
		{
			object val;
			CyApp app = CyApp.GetCurrentApp();
			if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out val))
			{
				return val as CyTypeCacheFactoryBase;
			}
			return null;
		}
	}
}
