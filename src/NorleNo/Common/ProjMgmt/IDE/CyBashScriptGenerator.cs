/*
 * Emits the text of a bash script through the same generator interface as the batch writer,
 * writing each piece to the caller's StreamWriter with explicit \n line ends. Commands go through
 * WriteCommand, which rewrites batch-style argument references such as %1 and %~1 into $1 before
 * writing and can append an exit-on-failure check. The signing helpers share shell variables
 * across calls. WriteBashCustomVariables defines OUT_FILE_NAME, CURRENT_LINK_FILE_NAME and
 * CURRENT_LINK_FILE, and WriteLinkOutFiles builds SIGNED_LINK_FILE and EXTRA_LINK_FILE from them.
 * WriteCustomMoveCommand, WriteSingleElfCommands and WriteMergeElfCommand read these variables, so
 * the script must define them in that order before they are used.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.PDL;

namespace NorleNo.Common.ProjMgmt.IDE
{
	/// <summary>
	/// This class implements generation of the BASH scripts.
	/// NOTE: it is expected to be used on Mac and Unix(s)
	/// </summary>
	class CyBashScriptGenerator : ICyScriptGenerator
	{
        #region methods
        /// <summary>
        /// Bash reads a variable as $name, where the batch writer produces %name%.
        /// </summary>
        public String GetVariableUse(String name)
        {
            return "$" + name;
        }

        public void WriteComment(StreamWriter dst, string text)
        {
             dst.Write("# {0}\n", text);
        }

        public void WriteSpecialComment(StreamWriter dst)
        {
            dst.Write("# NOTE: Please provide the path to the CyElfTool.\n");
        }

        /// <summary>
        /// The text is rewritten by ReplaceArgumentChars first, so any "%" directly followed by a
        /// digit, or any "%~", becomes "$" in the script.
        /// </summary>
        public void WriteCommand(StreamWriter dst, string text, bool addTest)
        {
            string newText = ReplaceArgumentChars(text);
            dst.Write(string.Format("{0}\n", newText));
            if (addTest)
            {
                // $? is saved first because the following [ test replaces $? with its own result,
                // and the exit must return the failed command's code.
                dst.Write("LAST_EXIT=$?\n");
                dst.Write("if [ $LAST_EXIT != 0 ]; then\n");
                dst.Write("    exit $LAST_EXIT\n" );
                dst.Write("fi\n");
            }
        }

        public void WriteIdeIndentifierStart(StreamWriter dst, string argumentNumber, string ide)
        {
            // Written with batch syntax and converted by WriteCommand: "%~1" becomes "$1". The
            // block opened here runs only when that argument equals ide, and
            // WriteIdeIndentifierEnd closes it with exit, so the rest of the script is skipped for
            // that IDE.
            WriteCommand(dst, string.Format("if [ \"%~{0}\" == \"{1}\" ]; then", argumentNumber, ide), false);    
        }

        public void WriteIdeIndentifierEnd(StreamWriter dst, string ide)
        {
            dst.Write("    exit\n");
            dst.Write("fi\n");
            dst.Write("\n");
        }
        
        /// <summary>
        /// The variable is first set to empty, then assigned the HostEnumType name win for "win32"
        /// and linux for "linux"; any other argument value, including an empty one, gives osx.
        /// </summary>
        public void WriteOSTypeVariableFromArgument(StreamWriter dst, string argumentNumber, string varName)
        {
            string assignmentPart = varName + "=";
            dst.Write(assignmentPart + "\n");
            assignmentPart = "    " + assignmentPart;
            string clause = string.Format("if [ \"${0}\" == \"win32\" ]; then\n", argumentNumber);
            dst.Write(clause);
            dst.Write(assignmentPart + ObnoVik.HostEnumType.win.ToString() + "\n");
            clause = string.Format("elif [ \"${0}\" == \"linux\" ]; then\n", argumentNumber);
            dst.Write(clause);
            dst.Write(assignmentPart + ObnoVik.HostEnumType.linux.ToString() + "\n");
            dst.Write("else\n");
            dst.Write(assignmentPart + "osx\n");
            dst.Write("fi\n");
            dst.Write("\n");
        }

        public void WriteChangeDirCommand(StreamWriter dst, string dstDir)
        {
        }

        public void WriteBashCustomVariables(StreamWriter dst, string outFile, string copiedDir, string linkFileExtension)
        {
            // Example: outFile build/app.elf, copiedDir out and extension .elf give OUT_FILE_NAME
            // app.elf, CURRENT_LINK_FILE_NAME app_link.elf and CURRENT_LINK_FILE out/app_link.elf;
            // ${...%.*} drops only the last extension.
            WriteCommand( dst, string.Format("OUT_FILE_NAME=$(basename {0})", outFile), false);
            WriteCommand(dst, string.Format("CURRENT_LINK_FILE_NAME=\"${{OUT_FILE_NAME%.*}}\"\"_link{0}\"", linkFileExtension), false);
            WriteCommand(dst, string.Format("CURRENT_LINK_FILE={0}/\"$CURRENT_LINK_FILE_NAME\"", copiedDir), false);
            dst.Write("\n");
        }

        public void WriteCustomMoveCommand(StreamWriter dst, string moveSrc, string moveDst)
        {
            // The destination is always "$CURRENT_LINK_FILE", so moveDst does not change the
            // output, and WriteBashCustomVariables must already have been written.
            WriteCommand(dst, string.Format("mv -f {0} \"$CURRENT_LINK_FILE\"", EscapeIfNeeded(moveSrc)), true);
        }

        public void WriteCopyCommand(StreamWriter dst, string argSrc, string argDest)
        {
            // The source is left for the shell to glob, and each match is copied separately so
            // that every cp gets its own exit check; an unquoted wildcard in the tool name expands
            // here.
            dst.Write(string.Format("for f in {0}\n", ReplaceArgumentChars(EscapeIfNeeded(argSrc))));
            dst.Write("do\n");
            WriteCommand(dst, string.Format("cp -f \"$f\" {0}", EscapeIfNeeded(argDest)), true);
            dst.Write("done\n");
            dst.Write("\n");
        }

        public void WriteCopyToolCommand(StreamWriter dst, string argNum, string osType, string toolPath, string toolName)
        {
            // Example: argNum 1, osType OS, toolPath bin, toolName t gives "$1/$OS/bin"/t.
            string toSource = string.Format("\"${0}/${1}/{2}\"/{3}", argNum, osType, toolPath, toolName);
            string toDest = ".";
            WriteCopyCommand(dst, toSource, toDest);
        }

        public void WriteSingleElfCommands( StreamWriter dst, string elfTool, string elfLinkFiles, string outFile, bool eclipse)
        {
            // For Eclipse the caller's link files are signed; otherwise the quoted
            // "$CURRENT_LINK_FILE" set by WriteBashCustomVariables is used.
            string linkFile = (eclipse || eclipse) ? elfLinkFiles : "\"$CURRENT_LINK_FILE\"";
            WriteMcuElfCommand(dst, elfTool, linkFile, outFile );
        }
        
        public void WriteLinkOutFiles(StreamWriter dst, string currentLink, string linkOutDir, string firstProcName, string linkFileExtension)
        {
            // Example: firstProcName cm0p names the variable CM0P_OUTPUT_DIRECTORY.
            string cm0OutEnvVarName = string.Format("{0}_OUTPUT_DIRECTORY", firstProcName.ToUpper());
            dst.Write("\n");
            WriteComment(dst, string.Format("If you have changed the {0}-based project executable output directory, then please provide your location here:", firstProcName));
            WriteCommand(dst, string.Format("{0}={1}", cm0OutEnvVarName, EscapeIfNeeded(linkOutDir)), false);
            dst.Write("\n");
            // With OUT_FILE_NAME app.elf and extension .elf, the signed file is app_signed.elf in
            // the same directory as CURRENT_LINK_FILE.
            WriteCommand(dst, string.Format("SIGNED_LINK_FILENAME=\"${{OUT_FILE_NAME%.*}}\"\"_signed{0}\"", linkFileExtension), false);
            WriteCommand(dst, string.Format("SIGNED_LINK_FILE=$(dirname \"$CURRENT_LINK_FILE\")\"/$SIGNED_LINK_FILENAME\""), false);
            // EXTRA_LINK_FILE holds the other project's link files: the matches directly inside
            // that output directory other than this project's own link file.
            WriteCommand(dst, string.Format("EXTRA_LINK_FILE=\"$(find \"${0}\" -maxdepth 1 -type f -name \"*_link{1}\" -a -not -name \"$CURRENT_LINK_FILE_NAME\")\"", cm0OutEnvVarName, linkFileExtension), false);            
            dst.Write("\n");
        }

        public void WriteLinkOutFilesMultipleProjects(StreamWriter dst, string currentLink, string otherProcLink)
        {            
            // Here the link file comes from the first script argument. For $1 = build/app,
            // CURRENT_LINK_FILE is build/app_link.out and SIGNED_LINK_FILE is
            // build/app_signed.out.
            WriteCommand(dst, string.Format("CURRENT_LINK_FILE=\"$1_link.out\""), false);            
            WriteCommand(dst, "SIGNED_LINK_FILE=\"${CURRENT_LINK_FILE%_link.out}\"\"_signed.out\"", false);            
        }

        public void WriteMergeElfCommand(StreamWriter dst, string elfTool, string outFile, bool eclipse)
        {
            // Outside Eclipse the text "_link" is cut from EXTRA_LINK_FILE: out/cm0_link.elf gives
            // out/cm0 plus .elf, that is out/cm0.elf. Eclipse takes the third script argument
            // instead.
            string otherFiles = eclipse ? string.Format("\"$SIGNED_LINK_FILE\" \"$3\"")
                                        : string.Format("\"$SIGNED_LINK_FILE\" \"${{EXTRA_LINK_FILE%{0}*}}${{EXTRA_LINK_FILE##*{0}}}\"", "_link");

			// Signing must come first, because the merge reads the SIGNED_LINK_FILE that this step
			// produces.
			WriteMcuElfCommand(dst, elfTool, "\"$CURRENT_LINK_FILE\"", "\"$SIGNED_LINK_FILE\"");
			WriteMcuMergeElfCommand(dst, elfTool, otherFiles, outFile );
		}
        #endregion

        #region common impl.
        public void WriteHashBang(StreamWriter dst)
        {
            // Must be the script's first line so that the kernel runs the file with bash.
            dst.Write("#!/bin/bash\n");
        }

        public void WriteVariable(StreamWriter dst, string name, string value)
        {
            WriteCommand(dst, string.Format("{0}=\"{1}\"", name, value), false);
        }

        public string GetElfToolPath(StreamWriter dst, string exportDirRelPath, CyPrjMgmtProjectPrivoNoExe project)
        {
            // The tool name is taken for the Windows platform and its extension is dropped, so
            // .exe never appears in the bash command.
            return EscapeIfNeeded(Path.Combine(exportDirRelPath, Path.GetFileNameWithoutExtension(CyElfToolMgr.GetElfToolExeName(project, CyPdlElfHelper.CyMcuElfToolPlatform.WIN))));
        }

        public void WriteMoveCommand(StreamWriter dst, string srcPath, string dstPath)
        {
            WriteCommand(dst, string.Format("mv -f {0} {1}", EscapeIfNeeded(srcPath), EscapeIfNeeded(dstPath)), true);
        }

        public string EscapeIfNeeded(string path)
        {
            return CyPathMgr.EscapePathForMake(path, CyPathMgr.ESCAPE_BACKSLASH_FOR_MAKE);
        }

        public string GetCurrentDirectorySpecifier()
        {
            return "./";
        }
        #endregion

        #region support methods

        private void WriteMcuElfCommand( StreamWriter dst, string elfToolPath, string elfLinkFiles, string outFile )
        {
            WriteCommand(dst, string.Format("{0} --sign {1} --output {2}", EscapeIfNeeded(elfToolPath), elfLinkFiles, outFile ), true);
        }

        private void WriteMcuMergeElfCommand(StreamWriter dst, string elfToolPath, string signedElfFiles, string outFile)
        {
            WriteCommand(dst, string.Format("{0} --merge {1} --output {2}", EscapeIfNeeded(elfToolPath), signedElfFiles, outFile), true);
        }

        private static String ReplaceArgumentChars(String text)
        {
            // Example: "%1" becomes "$1" through the regex, and "%~n1" becomes "$1" through the
            // "%~n" replacement. That replacement must come before the general "%~" one, or "%~n1"
            // would become "$n1".
            String s1 = BAT_TO_BASH_ARGS.Replace(text, (m) => { return @"$" + m.Groups[1].Value; });
            String s2 = s1.Replace("%~n", "$");
            return s2.Replace("%~", "$");
        }
        #endregion

        /// <summary>
        /// Matches a percent sign followed by one digit and captures the digit.
        /// </summary>
        private static readonly Regex BAT_TO_BASH_ARGS = new Regex(@"\%([0-9])", RegexOptions.Compiled);
	} // class CyBashScriptGenerator
} // namespace NorleNo.Common.ProjMgmt.IDE
