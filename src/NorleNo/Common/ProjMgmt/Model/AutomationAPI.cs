/*
 * Exposes a project container to automation callers by running every member inside SafeCall or
 * SafeCallCustom, fetching the container through GetPrjContainer, and handing back proxies made by
 * CreateAutomationPrjMgmtItemProxy rather than the underlying project objects. Adding and creating
 * projects copy their result from a captured local into the out parameter after the call returns,
 * so the out value is assigned even when the work fails. Unloading and reloading is a single
 * toggle chosen by the project's current state, after which the caller's proxy is rebound to the
 * new item. Two serializable records carry bootloader and bootloadable build data, and the latter
 * caches bootloader data built from its hex and elf paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Model
{
    #region CyAutoPmPrjContainer

    public abstract class CyAutoPmPrjContainer : CyAutoPmItemContainer, ICyAutoPmPrjContainer
    {
        protected CyAutoPmPrjContainer(WellaTo fwk, ICyProjectContainer prjContainer)
            : base(fwk, prjContainer as CyPrjMgmtBaseContainer)
        {
        }
		
        /// <summary>
        /// The `as` cast yields null when the stored container does not implement
        /// ICyProjectContainer.
        /// </summary>
        private ICyProjectContainer GetPrjContainer()
        {
            return GetContainer() as ICyProjectContainer;
        }

        internal delegate TAuto CyCreateAutoObj<TAuto, TPrj>(TPrj prj) where TAuto : class, ICyAutoPmItem;
        internal delegate TInfo CyPatchAutoInfo<TInfo>(TInfo info) where TInfo : CyAutoPmNewPrjWksInfo;

        #region ICyAutoPmPrjContainer 

        public int ProjectCount
        {
            get
            {
                return SafeCallCustom<int>(() =>
                {
                    ICyProjectContainer prjContainer = GetPrjContainer();
                    // Only projects directly in this container are counted, so projects inside
                    // nested folders are not included; the sequence is walked because it is an
                    // IEnumerable with no count.
                    IEnumerable<CyPrjMgmtProject> prjs = prjContainer.AllItems<CyPrjMgmtProject>(SearchOption.TopDirectoryOnly, true);
                    int ctr = 0;
                    foreach (CyPrjMgmtProject prj in prjs)
                    {
                        ctr++;
                    }
                    return ctr;
                });
            }
        }

        public IEnumerable<ICyAutoPmPrj> Projects
        {
            get
            {
                return SafeCallCustom<IEnumerable<ICyAutoPmPrj>>(() =>
                {
                    // The list is created only when the first project is found, so a container
                    // with no top-level projects yields null rather than an empty sequence.
                    List<ICyAutoPmPrj> prjs = null;
                    ICyProjectContainer prjContainer = GetPrjContainer();
                    foreach (CyPrjMgmtProject prj in prjContainer.AllItems<CyPrjMgmtProject>(SearchOption.TopDirectoryOnly, true))
                    {
                        if (null == prjs)
                        {
                            prjs = new List<ICyAutoPmPrj>();
                        }
                        prjs.Add((prj.CreateAutomationPrjMgmtItemProxy()) as ICyAutoPmPrj);
                    }
                    return prjs;
                });
            }
        }

        /// <summary>
        /// The out parameter stays null whenever the project could not be added, and the returned
        /// error names the location that was tried.
        /// </summary>
        public CyAutoErr AddExistingPrj(string canonicalPrjName, out ICyAutoPmPrj prj)
        {
            ICyAutoPmPrj _prj = null;
            CyAutoErr err = SafeCall(() =>
            {
                ICyProjectContainer prjContainer = GetPrjContainer();
                CyPrjMgmtProject addedPrj;
                // Success is judged by whether addedPrj comes back non-null, not by any return
                // value of this call.
                PrjMgr.AddExistingPrj(prjContainer, canonicalPrjName, out addedPrj);
                if(null == addedPrj)
                {
                    return new CyAutoErr("Failed to add project at location, \"" + canonicalPrjName + "\"");
                }
                _prj = addedPrj.CreateAutomationPrjMgmtItemProxy() as ICyAutoPmPrj;
                return CyAutoErr.OK;
            });
            prj = _prj;
            return err;
        }
		
        /// <summary>
        /// Creation is delegated to CyAutoPmPrjMgr with the application's project manager; whatever
        /// proxy it sets is copied out after SafeCall returns.
        /// </summary>
        public CyAutoErr CreateNewDsnPrj(CyAutoPmNewDsnPrjInfo prjInfo, out ICyAutoPmDsnPrj prj)
        {
            ICyAutoPmDsnPrj _prj = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    ICyProjectContainer prjContainer = GetPrjContainer();
                    return CyAutoPmPrjMgr.CreateNewDsnPrj(CyPrjMgr.GetAppPlugin(), prjInfo, prjContainer, out _prj);
                }
            );
            prj = _prj;
            return err;
        }

        
        /// <summary>
        /// Same flow as CreateNewDsnPrj, but for a library project.
        /// </summary>
        public CyAutoErr CreateNewLibPrj(CyAutoPmNewLibPrjInfo prjInfo, out ICyAutoPmLibPrj prj)
        {
            ICyAutoPmLibPrj _prj = null;
            CyAutoErr err = SafeCall(
                () =>
                {
                    ICyProjectContainer prjContainer = GetPrjContainer();
                    return CyAutoPmPrjMgr.CreateNewLibPrj(CyPrjMgr.GetAppPlugin(), prjInfo, prjContainer, out _prj);
                }
            );
            prj = _prj;
            return err;
        }

        /// <summary>
        /// Toggles a project's load state: an unloaded placeholder is reloaded, anything else is
        /// unloaded. On success the same proxy object is pointed at the new item through
        /// SetPrjMgmtItem, so references callers already hold keep working.
        /// </summary>
        internal static CyErr DoUnloadReloadPrj(ICyAutoPmPrj prj)
        {
            CyErr err = CyErr.Ok;

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyAutoPmPrj autoPmPrj = prj as CyAutoPmPrj;
            CyPrjMgmtProject project = autoPmPrj.GetProject();
            CyPrjMgmtProjectUnloaded unloadedProj = project as CyPrjMgmtProjectUnloaded;
            // If a unloaded project was given then that means we need to reload the project
            // otherwise we should unload it
            if (null != unloadedProj)
            {
                // A reload can report OK yet produce no project; that case is turned into an error
                // below so the proxy is never bound to null.
                err = prjMgr.DoReloadProject(unloadedProj, out project);
                if(err.IsOk)
                {
                    if(null != project)
                    {
                        autoPmPrj.SetPrjMgmtItem(project);
                    }
                    else
                    {
                        err = new CyErr("Unable to reload '{0}'.", unloadedProj.VirtualName);
                    }
                }
            }
            else
            {
                // A null result from unloading is the only failure signal here, and in that case
                // the proxy keeps its loaded project.
                unloadedProj = prjMgr.DoUnloadProject(project);
                if (null != unloadedProj)
                {
                    autoPmPrj.SetPrjMgmtItem(unloadedProj);
                }
                else
                {
                    err = new CyErr("Unable to unload '{0}'.", project.VirtualName);
                }
            }
            return err;
        }

        /// <summary>
        /// Converts the internal CyErr into the automation error type inside the SafeCall wrapper.
        /// </summary>
        public CyAutoErr UnloadReloadPrj(ICyAutoPmPrj prj)
        {
            return SafeCall(() =>
            {
                CyErr err = DoUnloadReloadPrj(prj);
                return CyAutoHost.CreateAutoErr(err);
            });
        }

        /// <summary>
        /// Unlike Projects, this always returns a list, which is empty when no projects are
        /// unloaded.
        /// </summary>
        public IEnumerable<ICyAutoPmPrj> UnloadedProjects
        {
            get 
            {
                return SafeCallCustom<IEnumerable<ICyAutoPmPrj>>(() =>
                {
                    List<ICyAutoPmPrj> prjs = new List<ICyAutoPmPrj>();
                    ICyProjectContainer prjContainer = GetPrjContainer();
                    foreach (CyPrjMgmtProjectUnloaded unloadedPrj in prjContainer.UnloadedProjects)
                    {
                        prjs.Add((ICyAutoPmPrj)unloadedPrj.CreateAutomationPrjMgmtItemProxy());
                    }
                    return prjs;
                });
            }
        }

        #endregion
    }
		
    #endregion

    #region CyBootloaderBuildData

    [Guid("309C3E4C-CBF4-48CC-AC4E-DB4C4EAA4112")]
    [CyTypeMapper()]
    [CySerializable(Version = 1)]
    public class CyBootloaderBuildData
    {
        public const string BOOTLOADER_IO_CUSTOM_KEY = "CUSTOM_IO";
        public const string BOOTLOADER_IO_LAUNCHER_ONLY_KEY = "LAUNCHER_ONLY";
        public const string IO_COMPONENT_CUSTOM_INTERFACE = "Custom interface";
        public const string IO_COMPONENT_CUSTOM_INTERFACE2 = "Custom_Interface";
        public const string IO_COMPONENT_LAUNCHER_ONLY = "None, launcher only";

        public readonly UInt16 Version;
        public readonly byte CommunicationChecksum;
        public readonly string ComponentName;
        public readonly string CommunicationComponent;
        public readonly bool IsMultiApp;
        public readonly bool HasCopierFunctionAvailable;
        public readonly bool IsLauncher;

        /// <summary>
        /// For example, a ComponentName of "Boot" gives "Boot_Checksum".
        /// </summary>
        public string BootloaderChecksumName
        {
            get { return ComponentName + "_Checksum"; }
        }

        /// <summary>
        /// For example, a ComponentName of "Boot" gives "Boot_SizeBytes".
        /// </summary>
        public string BootloaderSizeName
        {
            get { return ComponentName + "_SizeBytes"; }
        }

        /// <summary>
        /// The archiver constructor does not read ar itself; the readonly fields are assigned here
        /// only by the public constructor.
        /// </summary>
        protected CyBootloaderBuildData(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyBootloaderBuildData(UInt16 version, byte checksum, string componentName, string communicationComponent, bool isMultiApp, 
                                     bool isLauncher, bool hasCopierFunctionAvailable)
        {
            Version = version;
            CommunicationChecksum = checksum;
            ComponentName = componentName;
            CommunicationComponent = communicationComponent;
            // A launcher is always treated as multi-app: isMultiApp false with isLauncher true
            // still stores IsMultiApp as true.
            IsMultiApp = (isMultiApp || isLauncher);
            IsLauncher = isLauncher;
            HasCopierFunctionAvailable = hasCopierFunctionAvailable;
        }
    }
    #endregion

    #region CyBootloadableBuildData

    [Guid("75E75D0E-130E-4571-9F87-3334FB82E887")]
    [CyTypeMapper()]
    [CySerializable(Version = 1)]
    public class CyBootloadableBuildData
    {
        public readonly string BootloaderHexFilePath;
        public readonly string BootloaderElfFilePath;
        /// <summary>
        /// Excluded from serialization, so after loading this cache is null and gets rebuilt on the
        /// next GetBootloaderData call.
        /// </summary>
        [CyNonSerializable]
        private CyBootloaderData m_btldrData;
        
        public readonly bool UseDefaultStartAddress;
        public readonly UInt64 CustomStartAddress;
        public readonly UInt16 ID;
        public readonly UInt16 Version;
        public readonly UInt32 CustomID;
        public readonly UInt32 ChecksumExcludeSize;
        
        protected CyBootloadableBuildData(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyBootloadableBuildData(string hexFile, string elfFile, bool useDefaultAddr, UInt64 customStartAddr, UInt16 id, UInt16 version,
                                       UInt32 customID, UInt32 checksumExculdeSize)
        {
            BootloaderHexFilePath = hexFile;
            BootloaderElfFilePath = elfFile;
            UseDefaultStartAddress = useDefaultAddr;
            CustomStartAddress = customStartAddr;
            ID = id;
            Version = version;
            CustomID = customID;
            ChecksumExcludeSize = checksumExculdeSize;
        }

        /// <summary>
        /// The first call builds the data from anchorDir and the stored file paths. Later calls
        /// ignore the anchorDir they are given and only refresh the cached object through
        /// UpdateData.
        /// </summary>
        public CyBootloaderData GetBootloaderData(string anchorDir)
        {
            if (null == m_btldrData)
            {
                m_btldrData = new CyBootloaderData(anchorDir, BootloaderHexFilePath, BootloaderElfFilePath);
            }
            else
            {
                // Update the corresponding data from last serialization just in case the file
                // changed from last time.
                m_btldrData.UpdateData();
            }
            return m_btldrData;
        }
    }

    #endregion
}
