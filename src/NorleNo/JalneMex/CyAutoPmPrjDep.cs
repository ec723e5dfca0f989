/*
 * Describes one project dependency from its full path, which is kept whole and also split into
 * file name and directory, plus two settable flags that ToString reports for the debugger view.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace NorleNo.JalneMex
{
    [Serializable, DebuggerDisplay("{ToString()}")]
    public class CyAutoPmPrjDep : CyAutoMarshalByRefObject
    {
        public CyAutoPmPrjDep(string prjPath, bool isCode, bool isComponent)
        {
            IsCode = isCode;
            IsComponent = isComponent;

            // System.IO is spelled out because Path here names the property; for C:\w\lib.prj,
            // Name becomes lib.prj and Path becomes C:\w.
            Name = System.IO.Path.GetFileName(prjPath);
            Path = System.IO.Path.GetDirectoryName(prjPath);
            PathAndName = prjPath;
        }

        public string Name { get; private set; }
        public string Path { get; private set; }
        public string PathAndName { get; private set; }
        public bool IsCode { get; set; }
        public bool IsComponent { get; set; }

        public override string ToString()
        {
            return string.Format(@"Name={0} Path={1} IsCode={2} IsComponent={3}",
                                Name, Path, IsCode, IsComponent);
        }
    }
}
