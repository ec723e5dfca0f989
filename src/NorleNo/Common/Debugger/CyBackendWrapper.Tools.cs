/*
 * Builds breakpoints and watchpoints from their info objects for the wrapper. Each Add method
 * first checks its input, then removes the breakpoint being replaced when one is passed, and only
 * then creates the new object and hands it to AddBreakpoint. AddBreakpoint registers it and sends
 * it to the backend only while a session is active, and it always returns Ok. Backend send
 * failures come back through SetBreakpointComplete instead.
 */
namespace NorleNo.Common.Debugger
{
    using System;
    using System.Diagnostics;
    using NorleNo.Common.Base;
    using NorleNo.Common.Transport;
    using NorleNo.Common.Base.CParser;
    using NorleNo.JalneMex;

    /// <summary>
    /// Wrapper to allow for calls to backend to not cause re-entrance problems. */
    /// </summary>
    /// <remarks>Tools. 
    /// Define API's which are user level to this class, however access "this" protected members
    /// Framework user should not see this file</remarks>
    public partial class CyBackendWrapper
    {
        /// <summary>
        /// Gets the variables.
        /// </summary>
        internal CyDictionary<string, CyReturnedVariable> GetVariables
        {
            get
            {
                // This is the cache's own dictionary, not a copy, so callers see later changes,
                // such as ClearData emptying it.
                return m_cacheVars.Variables;
            }
        }

        internal CyErr AddFileLineBreakpoint(CyAutoDbgFileBrkPtInfo info, CyFileLineBreakpoint removeBrkpt, out CyFileLineBreakpoint brkpt)
        {
            brkpt = null;
            string filename = CyPathUtil.MakeSlashesUniform(info.FileName);
            string projectDir = GarneZaPlugin.GetAppPlugin().ProjectData.ProjectDir;
            projectDir = CyPathUtil.MakeSlashesUniform(projectDir);

            // && binds tighter than ||. A path is rejected when the file is missing and has no
            // ".c" ending (any case), or when it has no file-name part. For example, a missing
            // "main.c" passes, and "dir/" fails.
            if (!System.IO.File.Exists(info.FileName) && !info.FileName.EndsWith(".c", true, null) ||
                string.IsNullOrEmpty(System.IO.Path.GetFileName(info.FileName)))
            {
                return new CyErr(zalroviomsg.breakpoint_file_invalid_file);
            }

            // Both sides use uniform slashes, so a file outside the project directory is refused
            // regardless of slash style or letter case.
            if (!filename.StartsWith(projectDir, StringComparison.InvariantCultureIgnoreCase))
            {
                return new CyErr(zalroviomsg.breakpoint_file_excluded);
            }

            CyErr err = CyErr.Ok;

            // The old breakpoint is removed before the new one is built. If removal fails, nothing
            // is added and brkpt stays null.
            if (removeBrkpt != null)
            {
                err = RemoveBreakpoint(removeBrkpt);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            brkpt = new CyFileLineBreakpoint(info);

            // The caller already holds brkpt here, because AddBreakpoint's result is always Ok.
            return AddBreakpoint(brkpt);
        }

        internal CyErr AddFunctionBreakpoint(CyAutoDbgFuncBrkPtInfo info, CyFunctionBreakpoint removeBrkpt, out CyFunctionBreakpoint brkpt)
        {
            brkpt = null;
            CyErr err = CyErr.Ok;

            // An empty or null function name is rejected before anything is removed or created.
            if (string.IsNullOrEmpty(info.FunctionName))
            {
                return new CyErr(zalroviomsg.breakpoint_function_invalid_value);
            }

            if (removeBrkpt != null)
            {
                err = RemoveBreakpoint(removeBrkpt);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            brkpt = new CyFunctionBreakpoint(info);

            return AddBreakpoint(brkpt);
        }

        /// <summary>
        /// Address breakpoints get no input check. Only the removal step can fail.
        /// </summary>
        internal CyErr AddAddressBreakpoint(CyAutoDbgAddrBrkPtInfo info, CyAddressBreakpoint removeBrkpt, out CyAddressBreakpoint brkpt)
        {
            brkpt = null;
            CyErr err = CyErr.Ok;

            if (removeBrkpt != null)
            {
                err = RemoveBreakpoint(removeBrkpt);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            brkpt = new CyAddressBreakpoint(info);

            return AddBreakpoint(brkpt);
        }

        internal CyErr AddWatchpoint(CyAutoDbgWatchPtInfo info, CyWatchpoint removeWatch, out CyWatchpoint watchPt)
        {
            watchPt = null;

            if (string.IsNullOrEmpty(info.VariableName))
            {
                return new CyErr(zalroviomsg.breakpoint_watch_invalid_value);
            }

            CyErr err = CyErr.Ok;

            if (removeWatch != null)
            {
                err = RemoveBreakpoint(removeWatch);
                if (err.IsNotOk)
                {
                    return err;
                }
            }

            watchPt = new CyWatchpoint(info);

            return AddBreakpoint(watchPt);
        }

        internal CyErr AddMemoryWatchpoint(CyAutoDbgMemWatchPtInfo info, CyMemoryWatchpoint removeWatch, out CyMemoryWatchpoint watchPt)
        {
            CyErr err = CyErr.Ok;
            // Unlike the other helpers, watchPt is created before removal and has no input check.
            // The out value is therefore non-null even when removal fails and nothing is added.
            watchPt = new CyMemoryWatchpoint(info);

            if (removeWatch != null)
            {
                err = RemoveBreakpoint(removeWatch);
            }

            if (err.IsOk)
            {
                err = AddBreakpoint(watchPt);
            }

            return err;
        }
    }
}
