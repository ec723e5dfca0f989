namespace NorleNo.Common.Debugger.Transport
{
    // Internal Interface allows the framework to create proper targets based on a silicon ID
    public interface ICyTargetProvider
    {
        /// <summary>
        /// Check this before CreateNewTarget for the same silicon ID.
        /// </summary>
        bool IsSupported(uint siliconId);

        ICyUsableTarget CreateNewTarget(uint siliconId, IBrinoVexChannel channel);

        /// <summary>
        /// Tries to turn a target of unknown type into a usable one.
        /// </summary>
        ICyUsableTarget TryRefineTarget(CyUnsupportedTarget target);
    }
}
