/*
 * Turns the project's .svd file into a .sfr peripheral register file by running SVDConv.exe from
 * the uVision install, with output sent to a fresh temporary folder. The tool's stdout and stderr
 * lines go to codegentemp\sfr_gen.log in the project folder, and the method polls until the
 * process exits. On success the new file is compared byte by byte with the project's .sfr, and the
 * project copy is replaced as set by that comparison. Cleanup then kills a still-running tool,
 * closes the log under a lock shared with the output handlers, and deletes the temporary folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Undoable IDE action; Title and Description feed the base action's display.
    /// </summary>
    class CyIDEActionCreateSfrFile : CyUVAction
    {
        #region Constructors

        public CyIDEActionCreateSfrFile(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
        }

        #endregion Constructors

        #region Properties

        public override string Title
        {
            get
            {
                return "Generate peripheral register debug info file";
            }
        }

        public override string Description
	    {
		    get
		    {
                // No description text is supplied for this action.
                return string.Empty;
		    }
	    }

        #endregion Properties

        #region Performed actions

        public override CyErr PerformAction()
        {
            CyErr result = null;
            CySpawner svdConvSpawner = null;
            // For a project folder C:\P the log path becomes C:\P\codegentemp\sfr_gen.log; the log
            // file is overwritten on each run.
            string convLogName = Path.Combine(CreatorPrjDir, "codegentemp");
            convLogName = Path.Combine(convLogName, "sfr_gen.log");
            StreamWriter convLog = null;
            // Guards convLog between the two output handlers and the finally block.
            object convLogLock = new object();
            string tempDir = null;
            try
            {
                string SVDFileName = CreatorPrjBaseName + ".svd";
                // For a base name Design this gives Design.svd and Design.sfr.
                string sfrFileName = Path.ChangeExtension(SVDFileName, ".sfr");
                tempDir = CreateTempDir();
                string tempSfrFile = Path.Combine(tempDir, sfrFileName);
                string sfrFile = Path.Combine(CreatorPrjDir, sfrFileName);


                SVDFileName = Path.Combine(CreatorPrjDir, SVDFileName);
                string uvisionPath = CyIDEExportManager.GetUVisionInstallPath();
                string svdConvPath = Path.Combine(uvisionPath, "UV4\\SVDConv.exe");
                // The -o folder and the -n name without extension make the tool write
                // tempDir\Design.sfr, which is the path held in tempSfrFile.
                string svdConvParameters = string.Format("\"{0}\" -o \"{1}\" --cpu=m3 --generate=sfr -n \"{2}\"", 
                    SVDFileName, tempDir, Path.GetFileNameWithoutExtension(sfrFileName));

                svdConvSpawner = new CySpawner(svdConvPath, svdConvParameters, "SVD_CONV");
                svdConvSpawner.CurrentDirectory = Path.Combine(uvisionPath, "UV4");

                convLog = new StreamWriter(convLogName, false);

                // Only debug builds give the spawner a log file path, inside the project folder.
                string svdConvLogName = CyBasic.IsDebugBuild ? Path.Combine(CreatorPrjDir, "svdconv_log.txt") : string.Empty;
                result = svdConvSpawner.Start(svdConvLogName);                                
                svdConvSpawner.ErrorDataReceived += delegate(object obj, DataReceivedEventArgs args)
                {
                    lock (convLogLock)
                    {
                        if(convLog != null)
                        {
                            convLog.WriteLine(args.Data);
                        }
                    }
                };
                svdConvSpawner.OutputDataReceived += delegate(object obj, DataReceivedEventArgs args)
                {
                    lock (convLogLock)
                    {
                        if (convLog != null)
                        {
                            convLog.WriteLine(args.Data);
                        }
                    }
                };
                
                svdConvSpawner.BeginErrorReadLine();
                svdConvSpawner.BeginOutputReadLine();

                // Polls in steps of 10 until the tool has exited, so its exit code can be read.
                while (!svdConvSpawner.HasExited)
                {
                    svdConvSpawner.WaitOnProcess(10);
                }

                // This return still runs the finally block, so the log is closed and the temporary
                // folder removed.
                if(svdConvSpawner.ExitCode != 0)
                {
                    return new CyErr("There were errors while generating the SFR file." +
                        "Check the log file for more details." +
                        "The log file is located at {0}", convLogName);
                }

                if (result.IsOk)
                {
                    bool filesAreIdentical = false;

                    byte[] convertedSfrContents = File.ReadAllBytes(tempSfrFile);
                    // A missing project .sfr is compared as an empty array.
                    byte[] existingSfrContents = File.Exists(sfrFile) ? File.ReadAllBytes(sfrFile) : new byte[0];
                    
                    // The flag turns true when the lengths differ or at the first differing byte;
                    // a new 500-byte file against a missing one (0 bytes) sets it and leads to the
                    // copy.
                    if(convertedSfrContents.Length == existingSfrContents.Length)
                    {
                        for(int i = 0; i < convertedSfrContents.Length; ++i)
                        {
                            if(convertedSfrContents[i] != existingSfrContents[i])
                            {
                                filesAreIdentical = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        filesAreIdentical = true;
                    }

                    if (filesAreIdentical)
                    {
                        // File.Copy without overwrite throws if the target exists, so the old file
                        // is removed first.
                        CyFile.DeleteIfExists(sfrFile);
                        File.Copy(tempSfrFile, sfrFile);
                    }
                    File.Delete(tempSfrFile);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from CreateTempDir, becomes the returned error.
                result = new CyErr(e);
            }
            finally
            {
                if (svdConvSpawner != null && !svdConvSpawner.HasExited)
                {
                    svdConvSpawner.Kill();
                }
                lock (convLogLock)
                {
                    if(convLog != null)
                    {
                        convLog.Close();
                        // Set to null so handler calls arriving after the close skip writing.
                        convLog = null;
                    }
                }
                if (tempDir != null && Directory.Exists(tempDir))
                {
                    // Failures deleting the temporary folder are ignored so they don't replace the
                    // result.
                    try
                    {
                        Directory.Delete(tempDir, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return result;  

        }

        public override void Undo()
        {
            MakeUndoFile(SfrFilePath);
        }

        /// <summary>
        /// Picks a random name with its extension removed under the system temp path, retrying
        /// until neither a folder nor a file has that name, then creates the folder.
        /// </summary>
        private string CreateTempDir()
        {
            string folderName = null;
            try
            {
                do
                {
                    string randName = Path.ChangeExtension(Path.GetRandomFileName(), null);
                    folderName = Path.Combine(Path.GetTempPath(), randName);
                } while (Directory.Exists(folderName) || File.Exists(folderName));

                Directory.CreateDirectory(folderName);
            }
            catch (Exception)
            {
                throw;
            }

            return folderName;
        }

        #endregion Performed actions
    }
}
