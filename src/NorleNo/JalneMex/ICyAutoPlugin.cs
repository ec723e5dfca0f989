/*
 * Plugin contract: Initialize receives an ICyAutoAppInit, Execute receives an ICyAutoApp, and
 * Cleanup takes nothing.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPlugin
    {
        void Initialize(ICyAutoAppInit init);
        void Execute(ICyAutoApp app);
        void Cleanup();
    }
}
