/*
 * Builds a script piece by piece. Each Write method appends one construct to the StreamWriter it
 * is given: comments, commands, variables, copies, moves, directory changes, or ELF link and merge
 * steps. The string-returning methods shape text for callers to pass into those writers: escaped
 * paths, variable references and the current-directory specifier. Callers write into one open
 * writer in script order, so WriteHashBang belongs at the very start of the file.
 */
using System.IO;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
    internal interface ICyScriptGenerator
    {
        void WriteComment(StreamWriter dst, string text);
        void WriteSpecialComment(StreamWriter dst);
        void WriteCommand(StreamWriter dst, string text, bool addTest);
        /// <summary>
        /// Start and end calls bracket an IDE-specific section, so each start should be matched by
        /// a WriteIdeIndentifierEnd for the same ide.
        /// </summary>
        void WriteIdeIndentifierStart(StreamWriter dst, string argumentNumber, string ide);
        void WriteIdeIndentifierEnd(StreamWriter dst, string ide);
        void WriteOSTypeVariableFromArgument(StreamWriter dst, string argumentNumber, string varName);
        void WriteBashCustomVariables(StreamWriter dst, string outFile, string copiedDir, string linkFileExtension);
        void WriteCustomMoveCommand(StreamWriter dst, string moveSrc, string moveDst);
        void WriteCopyCommand(StreamWriter dst, string argSrc, string argDest);
        void WriteCopyToolCommand(StreamWriter dst, string argNum, string osType, string toolPath, string toolName);
        void WriteSingleElfCommands(StreamWriter dst, string elfTool, string elfLinkFiles, string outFile, bool eclipse);
        void WriteMergeElfCommand(StreamWriter dst, string elfTool, string outFile, bool eclipse);
        void WriteLinkOutFiles(StreamWriter dst, string currentLink, string linkOutDir, string firstProcName, string linkFileExtension);
        void WriteLinkOutFilesMultipleProjects(StreamWriter dst, string currentLink, string otherProcLink);
        void WriteChangeDirCommand(StreamWriter dst, string dstDir);
        void WriteHashBang(StreamWriter dst);
        void WriteVariable(StreamWriter dst, string name, string value);
        void WriteMoveCommand(StreamWriter dst, string srcPath, string dstPath);
        /// <summary>
        /// Takes the writer as well as returning the tool path, so an implementation can emit
        /// script lines while it resolves that path.
        /// </summary>
        string GetElfToolPath(StreamWriter dst, string exportDirRelPath, CyPrjMgmtProjectPrivoNoExe project);
        string EscapeIfNeeded(string path);
        string GetVariableUse(string name);
        string GetCurrentDirectorySpecifier();
    }
}
