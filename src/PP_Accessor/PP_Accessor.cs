/*
 * Finds programmer installs listed under a registry TypeLib key, picks the newest, loads its
 * PP_PC_Wrapper.dll by reflection and gets a port manager from that assembly's static Create
 * method. ConnectToLatest runs GetPPInstalled, the version scan, LoadWrapper and Create in that
 * order, and stops at the first failure. Disconnect sends the manager back through the static
 * Destroy method. The helpers pass int codes, where zero or above means success, and store failure
 * text in the static m_sLastError. mi_Create and mi_Destroy are set only by LoadWrapper, so Create
 * and Destroy need a load that succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;

namespace PP_Accessor
{
    /// <summary>
    /// Class declaration for the PP_Accessor
    /// </summary>
    public class PP_Accessor
    {
        /// <summary>
        /// SUCCEEDED treats any value of S_OK or above as success, so only negative values fail.
        /// </summary>
        private const int S_OK = 0;
        private const int E_FAIL = -1;

        // Private fields
        private const string STR_PP_PC = "PP_PC_Wrapper.dll";
        /// <summary>
        /// This assembly is loaded only to read its version, which is what ranks the installs.
        /// </summary>
        private const string STR_PP_COM = "PP_COM_Wrapper.dll";
        /// <summary>
        /// This settings file is read from the chosen install folder into the new port manager.
        /// </summary>
        private const string STR_PP_PC_DEF_XML = "PP_PC_Wrapper.xml";

        private const string STR_NoAnyPP_Installed = "No any PrivoNo Programmer installed found";
        private const string STR_NoPP_Connected = "PrivoNo Programmer is not connected!";
        private const string STR_PP_NotFound = "Programmer satisfying given condition not found!";

        /// <summary>
        /// Failing helpers set this, and ConnectToLatest reads it to build the error it returns. It
        /// is static and never cleared, so it keeps the most recent failure message.
        /// </summary>
        private static string m_sLastError = null;
        /// <summary>
        /// These hold static methods of PP_PC_Wrapper.CyPortManager. If they are still null, Invoke
        /// throws, and the catch in Create or Destroy returns the not-connected error.
        /// </summary>
        private static MethodInfo mi_Create = null;
        private static MethodInfo mi_Destroy = null;

        /// <summary>
        /// Find last installed PrivoNo Programmer version and connect to it GUI plug-in.
        /// </summary>
        /// <param name="portManager">Interface pointer for communication with PP_PC_Wrapper</param>
        /// <returns>
        /// Structure containing result of connection.
        /// </returns>
        public static CyErrorCode ConnectToLatest(out IPortManager_v1 portManager)
        {
            int hr = S_OK;
            portManager = null;
            CyErrorCode err;

            PP_Info[] pps;

            // This fails only when the registry scan finds no usable install, and then
            // m_sLastError is already set.
            hr = GetPPInstalled(out pps);
            if (!SUCCEEDED(hr))
            {
                return new CyErrorCode(hr, m_sLastError);
            }

            // Find last installed PrivoNo Programmer version
            int idxLastPP = 0;
            for (int i = 1; i < pps.Length; i++)
            {
                if (IsFirstVersionGreater(pps[i], pps[idxLastPP]))
                {
                    idxLastPP = i;
                }
            }

            // The wrapper is loaded from the chosen install's folder, and this also sets mi_Create
            // and mi_Destroy.
            hr = LoadWrapper(pps[idxLastPP].path);
            if (!SUCCEEDED(hr))
            {
                return new CyErrorCode(hr, m_sLastError);
            }

            err = Create(out portManager);
            if (err.IsNotOk)
            {
                return err;
            }

            // The return value of RestoreSettings is not used, so the method returns Create's
            // result.
            portManager.RestoreSettings(System.IO.Path.Combine(pps[idxLastPP].path, STR_PP_PC_DEF_XML));

            return err;
        }

        /// <summary>
        /// Deestablish connection between client and PP_PC_Wrapper.
        /// </summary>
        /// <param name="portManager">Interface pointer for communication with PP_PC_Wrapper</param>
        /// <returns>
        /// Structure containing result of disconnection.
        /// </returns>
        public static CyErrorCode Disconnect(IPortManager_v1 portManager)
        {
            CyErrorCode err = Destroy(portManager);
            // Passing true makes GetTotalMemory wait for a garbage collection after Destroy; the
            // memory figure it returns is dropped.
            GC.GetTotalMemory(true);
            return err;
        }

        private static bool SUCCEEDED(int hr)
        {
            return (hr >= S_OK);
        }
        private string GetLastError()
        {
            return m_sLastError;
        }

        private static int GetPPInstalled(out PP_Info[] pps)
        {
            pps = null;
            RegistryKey typeLibKey = null;
            try
            {
                string AS_GUID = "{97FF1B53-6477-4BD1-8A29-ADDB58E862E5}";
                // Each subkey under this TypeLib entry is expected to be a version name, which
                // GetVersionBySubkey parses.
                string sTypeLibKeyPath = @"SOFTWARE\Classes\TypeLib\" + AS_GUID;
                RegistryKey RegKeyHive = Registry.LocalMachine;
                // If the key is missing, OpenSubKey returns null, GetSubKeyNames throws, and the
                // catch leaves pps empty, so the method reports that nothing is installed.
                typeLibKey = RegKeyHive.OpenSubKey(sTypeLibKeyPath);
                String[] subKeys = typeLibKey.GetSubKeyNames();
                List<PP_Info> pp_infolist = new List<PP_Info>();
                for (int i = 0; i < subKeys.Length; i++)
                {
                    byte Major, Minor;
                    // Subkeys that are not two hexadecimal parts are skipped.
                    int hr = GetVersionBySubkey(subKeys[i], out Major, out Minor);
                    if (SUCCEEDED(hr))
                    {
                        // The default value under the subkey's 0\Win32 key is taken as the
                        // registered file path, and only its folder is used after this.
                        using (RegistryKey K = typeLibKey.OpenSubKey(subKeys[i] + @"\0\Win32"))
                        if (K != null)
                        {
                            string path = (string)K.GetValue("");
                            // The registered file must exist and PP_PC_Wrapper.dll must sit beside
                            // it; otherwise this version is skipped with no message.
                            if (System.IO.File.Exists(path))
                            {
                                string ppPath = System.IO.Path.GetDirectoryName(path);
                                string ppPC_Wrapper = System.IO.Path.Combine(ppPath, STR_PP_PC);
                                if (System.IO.File.Exists(ppPC_Wrapper))
                                {
                                    Version version;
                                    // If the COM wrapper assembly cannot be loaded, only this
                                    // install is dropped.
                                    hr = GetAssemblyVersion(System.IO.Path.Combine(ppPath, STR_PP_COM), out version);
                                    if (SUCCEEDED(hr))
                                    {
                                        PP_Info pp_info = new PP_Info();
                                        pp_info.guiMajor = version.Major;
                                        pp_info.guiMinor = version.Minor;
                                        // Version.Build goes into guiPatch and Revision into
                                        // guiBuild, the same order IsFirstVersionGreater compares
                                        // them in.
                                        pp_info.guiPatch = version.Build;
                                        pp_info.guiBuild = version.Revision;
                                        pp_info.comMajor = Major;
                                        pp_info.comMinor = Minor;
                                        pp_info.path = ppPath;
                                        pp_infolist.Add(pp_info);
                                    }
                                }
                            }
                        }

                    }
                }
                pps = new PP_Info[pp_infolist.Count];
                for (int i = 0; i < pps.Length; i++)
                {
                    pps[i] = pp_infolist[i];
                }
            }
            catch
            {
                // Any exception here throws away the entries already collected, not just the bad
                // subkey.
                pps = new PP_Info[0];
            }
            finally
            {
                if (typeLibKey != null)
                {
                    typeLibKey.Close();
                }
            }
            if (pps.Length == 0)
            {
                m_sLastError = STR_NoAnyPP_Installed;
                return E_FAIL;
            }

            return S_OK;
        }

        private static int GetVersionBySubkey(string subKey, out byte Major, out byte Minor)
        {
            int hr = S_OK;
            try
            {
                // There must be exactly two dot-separated parts, each read as hexadecimal into a
                // byte. For example, "1.a" gives Major 1 and Minor 10, while "1.0.0" fails and so
                // does "1.100", because 0x100 does not fit in a byte.
                string[] subKeyVersionValues = subKey.Split('.');
                if (subKeyVersionValues.Length != 2)
                {
                    throw new Exception();
                }

                Major = Convert.ToByte(subKeyVersionValues[0], 16);
                Minor = Convert.ToByte(subKeyVersionValues[1], 16);
            }
            catch
            {
                // Out parameters must be assigned even on failure, so both are set to zero.
                Minor =  Major = 0;
                hr = E_FAIL;
            }

            return hr;
        }

        /// <summary>
        /// Get PrivoNo Programmer GUI Assembly version from assembly located in the path
        /// </summary>
        /// <param name="asmPath">Path of PP_COM_Wrapper.dll</param>
        /// <param name="version">Version of the assembly</param>
        /// <returns>
        /// Result of the function execution
        /// </returns>
        private static int GetAssemblyVersion(string asmPath, out Version version)
        {
            int hr = S_OK;
            try
            {
                // LoadFrom loads the assembly into the process just to read its name and version.
                System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(asmPath);
                version = asm.GetName().Version;
            }
            catch (Exception ex)
            {
                // The exception text is not stored in m_sLastError, so this failure only leaves
                // out one install and never surfaces.
                string err = ex.Message;
                version = new Version();
                hr = E_FAIL;
            }
            return hr;
        }

        private static bool IsFirstVersionGreater(PP_Info pp1, PP_Info pp2)
        {
            if (pp1.guiMajor != pp2.guiMajor)
            {
                return (pp1.guiMajor > pp2.guiMajor);
            }
            if (pp1.guiMinor != pp2.guiMinor)
            {
                return (pp1.guiMinor > pp2.guiMinor);
            }

            if (pp1.guiPatch != pp2.guiPatch)
            {
                return (pp1.guiPatch > pp2.guiPatch);
            }

            if (pp1.guiBuild != pp2.guiBuild)
            {
                return (pp1.guiBuild > pp2.guiBuild);
            }
            // Equal versions return false, so the scan keeps the first of two equal installs.
            return false;
        }

        private static int LoadWrapper(string path)
        {
            int hr = S_OK;
            try
            {
                // A load failure throws and ends up in the catch, which stores the exception
                // message.
                System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(path, STR_PP_PC));
                if (asm == null)
                {
                    m_sLastError = "Can not load PP_PC_Wrapper.dll assembly";
                    return E_FAIL;
                }
                // If the type is missing, GetType returns null, and GetMethodInfo then throws
                // inside this try, so the failure message comes from that exception.
                Type t = asm.GetType("PP_PC_Wrapper.CyPortManager");
                bool bpp = GetMethodInfo(t);
                if (!bpp)
                {
                    m_sLastError = "Cann't load methods info";
                    return E_FAIL;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = ex.Message;
                hr = E_FAIL;
            }

            return hr;
        }

        private static bool GetMethodInfo(Type ppPcType)
        {
            bool bret = true;
            // GetMethod looks up a public method by name only; an overloaded name throws
            // AmbiguousMatchException, which LoadWrapper's catch handles.
            mi_Create = ppPcType.GetMethod("Create");
            if (mi_Create == null)
            {
                bret = false;
            }
            // Destroy is looked up even when Create was not found, so each load overwrites both
            // fields.
            mi_Destroy = ppPcType.GetMethod("Destroy");
            if (mi_Destroy == null)
            {
                bret = false;
            }
            return bret;
        }

        private static CyErrorCode Create(out IPortManager_v1 portManager)
        {
            try
            {
                // Invoke with a null target calls a static method. Reflection writes out-parameter
                // values back into the args array, so the single slot receives the manager.
                object[] args = new object[1];
                object objSes = mi_Create.Invoke(null, args);
                // If the return value is not a CyErrorCode, the cast throws and the catch returns
                // the not-connected error.
                CyErrorCode err = (CyErrorCode)objSes;
                portManager = args[0] as IPortManager_v1;

                return err;
            }
            catch (Exception)
            {
                // Every reflection or cast failure is reported as not connected, and the original
                // exception is lost.
                portManager = null;
                return new CyErrorCode(STR_NoPP_Connected);
            }
        }

        private static CyErrorCode Destroy(IPortManager_v1 portManager)
        {
            try
            {
                object[] args = new object[1];
                // The manager is passed as Destroy's only argument; the returned object is cast to
                // CyErrorCode as in Create.
                args[0] = portManager;
                object objErr = mi_Destroy.Invoke(null, args);
                CyErrorCode err = (CyErrorCode)objErr;
                return err;
            }
            catch
            {
                return new CyErrorCode(STR_NoPP_Connected);
            }
        }

    }
}
