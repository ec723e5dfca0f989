/*
 * Adds a fixture name and memory-gathering flag to suite info.
 */
namespace NorleNo.Common.Base
{
    public interface ICyFixtureInfo : ICySuiteInfo
    {
        string FixtureName { get; }
        bool GatherMemoryUsage { get; }
    }
}
