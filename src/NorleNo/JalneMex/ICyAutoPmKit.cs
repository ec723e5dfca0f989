/*
 * Read-only kit description: name, install path, documentation file, its workspace list, and flags
 * for validity and start-page display.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoPmKit
    {
        string                      Name                    { get; }
        string                      InstallPath             { get; }
        string                      DocFile                 { get; }
        IEnumerable<string>         Workspaces              { get; }

        bool                        Valid                   { get; }
        bool                        ShowOnStartPage         { get; }
    }
}
