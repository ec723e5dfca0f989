/*
 * Emits the text of a Windows batch script through the same generator interface as the bash
 * writer, writing each line with StreamWriter.WriteLine. Text is written as given: EscapeIfNeeded
 * returns paths unchanged and no argument rewriting takes place, so callers pass batch syntax such
 * as %~1 directly. Commands written with addTest are followed by an errorlevel check that ends the
 * script with that code. The signing steps share environment variables. WriteLinkOutFiles or
 * WriteLinkOutFilesMultipleProjects sets CurrentLinkFile, SignedLinkFile and MergeFiles, and
 * WriteMergeElfCommand reads them later, so one of the two must be written first.
 */
using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Common.ProjMgmt.IDE
{
	/// <summary>
	/// This class implements generation of the BAT scripts.
	/// Variables can be used by calling GetVariableUse, WriteVariable.
	/// Variables use is managed by caller!!!
	/// </summary>
	class CyBatScriptGenerator : ICyScriptGenerator
	{
		internal CyBatScriptGenerator()
		{
		}

        public String GetVariableUse(String name)
        {
            return "%" + name + "%";
        }

		public void WriteComment(StreamWriter dst, string text)
		{
			dst.WriteLine("@REM {0}", text);
		}
        
        public void WriteSpecialComment(StreamWriter dst)
        {
            dst.WriteLine("@REM NOTE: This script is auto generated. Do not modify.");
        }

        public void WriteCommand(StreamWriter dst, string text, bool addTest)
        {
            dst.WriteLine(text);
            if (addTest)
            {
                // EXIT /b returns the failing command's errorlevel to the caller of the script
                // without closing the command window.
                dst.WriteLine("@IF %errorlevel% NEQ 0 EXIT /b %errorlevel%");            
            }
        }

		public void WriteIdeIndentifierStart(StreamWriter dst, string argumentNumber, string ide)
		{
            // The comparison ignores case. When the argument differs, control jumps to the
            // :not_<ide> label that WriteIdeIndentifierEnd writes after EXIT, so both calls must
            // get the same ide; for ide eclipse the label is :not_eclipse.
            WriteCommand(dst, string.Format("IF /I \"%~{0}\" NEQ \"{1}\" GOTO not_{1}",argumentNumber, ide), false);			
		}

		public void WriteIdeIndentifierEnd(StreamWriter dst, string ide)
		{
			dst.WriteLine("EXIT");
			dst.WriteLine();
			dst.WriteLine(string.Format(":not_{0}", ide));
		}

		public void WriteOSTypeVariableFromArgument(StreamWriter dst, string argumentNumber, string varName)
		{
			// Batch has no elif, so the linux test sits inside the else block; "win32" gives win,
			// "linux" gives linux and any other value gives osx.
			string assignmentPart = "set " + varName + "=";
			dst.WriteLine(assignmentPart);
			string clause = string.Format("if \"%~{0}\"==\"win32\" (", argumentNumber);
			dst.WriteLine(clause);
			dst.WriteLine("    " + assignmentPart + ObnoVik.HostEnumType.win.ToString());
			dst.WriteLine(") else (");
			clause = string.Format("    if \"%~{0}\"==\"linux\" (", argumentNumber);
			dst.WriteLine(clause);
			dst.WriteLine("        " + assignmentPart + ObnoVik.HostEnumType.linux.ToString());
			dst.WriteLine("    ) else (");
			dst.WriteLine("        " + assignmentPart + "osx");
			dst.WriteLine("    )");
			dst.WriteLine(")");
			dst.WriteLine();
		}

        public void WriteChangeDirCommand(StreamWriter dst, string dstDir)
        {
            // /d lets chdir switch drives as well; a failed change stops the script.
            WriteCommand( dst, "chdir /d " + dstDir, true );
        }

        public void WriteBashCustomVariables(StreamWriter dst, string outFile, string copiedDir, string linkFileExtension)
        {
            
        }

        public void WriteCustomMoveCommand(StreamWriter dst, string moveSrc, string moveDst)
        {
            WriteCommand(dst, string.Format("move /Y {0} {1}", moveSrc, moveDst), true);
        }

        public void WriteCopyCommand(StreamWriter dst, string argSrc, string argDest)
        {
            WriteCommand( dst, string.Format("copy /Y {0} {1}", argSrc, argDest), true); 
        }

		public void WriteCopyToolCommand(StreamWriter dst, string argNum, string osType, string toolPath, string toolName)
		{
            // Example: argNum 1, osType OS, toolPath bin and toolName t give "%~1\%OS%\bin\t",
            // copied into "%cd%", the current directory. %~1 strips the quotes around the
            // argument.
            string toSource = string.Format("\"%~{0}\\%{1}%\\{2}\\{3}\"", argNum, osType, toolPath, toolName);
			string toDest = "\"%cd%\"";
            WriteCopyCommand(dst, toSource, toDest);
		}

		public void WriteSingleElfCommands(StreamWriter dst, string elfTool, string elfLinkFiles, string outFile, bool eclipse)
		{
			WriteMcuElfCommand(dst, elfTool, elfLinkFiles, outFile);
		}

        public void WriteLinkOutFiles(StreamWriter dst, string currentLink, string cm0LinkOutDir, string firstProcName, string linkFileExtension)
		{
			// Every "_link" is replaced, so app_link.elf becomes app_signed.elf.
			string signedLink = currentLink.Replace("_link", "_signed");
            string cm0OutEnvVarName = string.Format("{0}_OUTPUT_DIRECTORY", firstProcName.ToUpper());
            // Delayed expansion is needed because the for loop below appends to MergeFiles;
            // !MergeFiles! is read on each pass, while %MergeFiles% would be expanded only once
            // when the loop is parsed.
            WriteCommand(dst, "@setlocal enabledelayedexpansion", false);
			WriteCommand(dst, string.Format("@set CurrentLinkFile={0}", currentLink), false);
			WriteCommand(dst, string.Format("@set SignedLinkFile={0}", signedLink), false);
			WriteCommand(dst, string.Format("@set MergeFiles=%SignedLinkFile%"), false);
			dst.WriteLine();
			WriteComment(dst, string.Format( "If you have changed the {0}-based project executable output directory, then please provide your location here:", firstProcName ));
			WriteCommand(dst, string.Format("@set {0}={1}", cm0OutEnvVarName, cm0LinkOutDir), false);
			dst.WriteLine();
			// Each *_link file in the output directory, other than currentLink as written, is
			// appended in quotes to the list.
			WriteCommand(dst, string.Format("for %%i in (\"%{0}%\\*_link{1}\") do @(", cm0OutEnvVarName, linkFileExtension), false);
			WriteCommand(dst, string.Format("IF \"%%i\" NEQ {0} set MergeFiles=!MergeFiles! \"%%i\"", currentLink), false);
			WriteCommand(dst, ")", false);
            // Removes every "_link" from the list, so "out\cm0_link.elf" is passed to the merge as
            // "out\cm0.elf".
            WriteCommand(dst, "set MergeFiles=%MergeFiles:_link=%", false);
		}

		public void WriteLinkOutFilesMultipleProjects(StreamWriter dst, string currentLink, string otherProcLink)
		{
			string signedLink = currentLink.Replace("_link", "_signed");
			WriteCommand(dst, "@setlocal enabledelayedexpansion", false);
			WriteCommand(dst, string.Format("@set CurrentLinkFile={0}", currentLink), false);
			WriteCommand(dst, string.Format("@set SignedLinkFile={0}", signedLink), false);
			// The merge list is the signed name plus the other processor's link file exactly as
			// the caller gives it.
			WriteCommand(dst, string.Format("@set MergeFiles={0} {1}", signedLink, otherProcLink), false);
		}
		public void WriteMergeElfCommand(StreamWriter dst, string elfTool, string outFile, bool eclipse)
		{
            // The eclipse flag plays no part here; the list always comes from the MergeFiles
            // variable.
            string otherFiles = "%MergeFiles%";

			WriteMcuElfCommand(dst, elfTool, "%CurrentLinkFile%", "%SignedLinkFile%");
			WriteMcuMergeElfCommand(dst, elfTool, otherFiles, outFile);
		}

		#region common impl.
		/// <summary>
		/// Batch files need no interpreter line, so nothing is written.
		/// </summary>
		public void WriteHashBang( StreamWriter dst )
		{
		}

		public void WriteVariable(StreamWriter dst, string name, string value)
		{
			// cmd keeps the quotes as part of the value, so a later %name% expands with them.
			WriteCommand(dst, string.Format("set {0}=\"{1}\"", name, value), false);
		}

		public string GetElfToolPath(StreamWriter dst, string exportDirRelPath, CyPrjMgmtProjectPrivoNoExe project)
		{
			// Unlike the bash writer, the .exe extension is kept.
			return EscapeIfNeeded(Path.Combine(exportDirRelPath, CyElfToolMgr.GetElfToolExeName(project, CyPdlElfHelper.CyMcuElfToolPlatform.WIN)));
		}

		public void WriteMoveCommand(StreamWriter dst, string srcPath, string dstPath)
		{
			WriteCommand(dst, string.Format("move /y {0} {1}", srcPath, dstPath), true);
		}

		public string EscapeIfNeeded(string path)
		{
			return path;
		}

		public string GetCurrentDirectorySpecifier()
		{
			return @".\";
		}
		#endregion

		#region support methods
		private void WriteMcuElfCommand(StreamWriter dst, string elfToolPath, string elfLinkFiles, string outFile)
		{
			WriteCommand(dst, string.Format("{0} --sign {1} --output {2}", elfToolPath, elfLinkFiles, outFile), true);
		}

		private void WriteMcuMergeElfCommand(StreamWriter dst, string elfToolPath, string signedElfFiles, string outFile)
		{
			WriteCommand(dst, string.Format("{0} --merge {1} --output {2}", elfToolPath, signedElfFiles, outFile), true);
		}
		#endregion
	}
}
