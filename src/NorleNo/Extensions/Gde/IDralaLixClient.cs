/*
 * Version 1 exposes two fixed sensitivity flags; version 2 instead returns a state string and is
 * then asked, given that string, whether the tooltip or the shape needs an update.
 */
namespace NorleNo.Extensions.Gde
{
    public interface IDralaLixClient_v1
    {
        bool IsToolTipDesignSensitive { get; }
        bool IsShapeDesignSensitive { get; }
    }

    public interface IDralaLixClient_v2
    {
        string GetDesignClientState(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery);
        bool RequiresTooltipUpdate(string designClientState, ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery);
        bool RequiresShapeUpdate(string designClientState, ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery);
    }
}
