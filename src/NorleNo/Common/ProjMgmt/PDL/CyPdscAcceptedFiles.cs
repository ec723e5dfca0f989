/*
 * Holds, as public fields set once by the constructor, a list of files each paired with a build
 * type and a flag, a collection of include directories with build types, and one compile define
 * string.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public class CyPdscAcceptedFiles
    {
        public IList<Tuple<string, CyBuildType, bool>> Files;
        public ICollection<Tuple<string, CyBuildType>> IncludeDirs;
        public string CompileDefine;

        public CyPdscAcceptedFiles(IList<Tuple<string, CyBuildType, bool>> files, ICollection<Tuple<string, CyBuildType>> includeDirs, string compileDefine)
        {
            Files = files;
            IncludeDirs = includeDirs;
            CompileDefine = compileDefine;
        }
    }
}
