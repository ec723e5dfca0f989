/*
 * Adapts a project instance's data into the forms the customizer API expects. A nested process
 * starter runs programs from the project's folder, with or without a window, and turns any failure
 * into an error value instead of an exception. Static helpers build a path expander rooted at the
 * application's install location, wrap a parameter and its optional definition as a customizer
 * parameter, and list the id names of an enumeration set found through the instance's master.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Helpers that give customizers the instance's data in the forms of the customizer API.
    /// </summary>
    public static class CyInstCustomizer
    {
        /// <summary>
        /// Starts programs for a customizer, in the folder of the project it works for.
        /// </summary>
        public class CyProcessStartV1 : ICyProcessStart_v1
        {
            private readonly CyPrjMgmtProject m_project;

            public CyProcessStartV1(CyPrjMgmtProject project)
            {
                m_project = project;
            }

            public CyCustErr ProcessStart(string path, string arguments, int waitForExitMilliseconds = 0)
            {
                return Start(path, arguments, waitForExitMilliseconds, false);
            }

            public CyCustErr ProcessStartWithNoWindow(string path, string arguments, int waitForExitMilliseconds = 0)
            {
                return Start(path, arguments, waitForExitMilliseconds, true);
            }

            private CyCustErr Start(string path, string arguments, int waitForExitMilliseconds, bool noWindow)
            {
                try
                {
                    // A null argument string becomes empty. Shell execute is turned off for the
                    // no-window case, because the no-window flag only takes effect when the shell
                    // is not used.
                    var info = new ProcessStartInfo(path, arguments ?? string.Empty)
                    {
                        UseShellExecute = !noWindow,
                        CreateNoWindow = noWindow,
                    };
                    // Without a project, the working directory is left at the default.
                    if (m_project != null) info.WorkingDirectory = m_project.VirtualDirectoryName;
                    using (Process process = Process.Start(info))
                    {
                        // A timeout of zero or less returns at once. A timed-out wait is not
                        // reported as an error, and disposing the handle does not stop the
                        // process.
                        if (process != null && waitForExitMilliseconds > 0)
                        {
                            process.WaitForExit(waitForExitMilliseconds);
                        }
                    }
                    return CyCustErr.Ok;
                }
                catch (Exception ex)
                {
                    // Failures from starting or waiting come back as an error value, so callers
                    // must check the result.
                    return new CyCustErr(ex);
                }
            }
        }

        /// <summary>The path helper that expands the variables customizers may use ($(CyRoot) ...).</summary>
        public static CyPathUtil CreatePathUtilsForCustomizer(CyInst inst)
        {
            // The instance is not needed, so the paths depend only on the install location.
            ZalroVio.SuppressUnused(inst);
            return new CyPathUtil(CyApp.GetCurrentApp().InstallLocation);
        }

        /// <summary>A parameter of the instance as the customizer API shows it.</summary>
        public static CyCompDevParam CreateCompDevParam(CyParam param, CyParamDef def, bool isVisible = true, bool isReadOnly = false)
        {
            // The definition's type name wins; without a definition, the value's type name is
            // used, or an empty string if the value has no type.
            string typeName = def != null ? def.TypeName : param.ValueType == null ? string.Empty : param.ValueType.Name;
            // The errors are copied into a new list, and the last flag is always the negation of
            // the formal flag.
            return new CyCompDevParam(
                param.CanonicalName,
                param.Expression,
                param.ValueType == null ? string.Empty : param.ValueType.Name,
                param.ValueAsString,
                typeName,
                def == null ? string.Empty : def.DefaultExpr,
                def == null ? string.Empty : def.TabName,
                def == null ? string.Empty : def.CategoryName,
                param.Description,
                isVisible,
                isReadOnly,
                def != null && def.IsHardware,
                param.IsFormal,
                !param.IsFormal,
                param.ErrorCount,
                param.ValueAsObject,
                new List<string>(param.Errors));
        }

        /// <summary>The id names of an enumeration type of the instance's symbol (its own or the project's).</summary>
        public static IEnumerable<string> GetPossibleEnumValuesFromType(CyInst inst, string enumType)
        {
            // A null instance or master, or no matching set, yields an empty list rather than
            // null.
            CySimpleEnumSet set = inst == null || inst.Master == null ? null : inst.Master.FindEnumSet(enumType);
            var names = new List<string>();
            if (set != null)
            {
                foreach (CySimpleEnumItem item in set.Items) names.Add(item.IdName);
            }
            return names;
        }
    }
}
