/*
 * Read-only description of one example project: its name, description text and the canonical path
 * of its directory.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmExPrj
    {
        string                          Name                            { get; }
        string                          Description                     { get; }
        string                          CanonicalDirectoryPath          { get; }
    }
}
