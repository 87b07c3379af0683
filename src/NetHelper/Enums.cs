/*
 * Enumerations for the progress and outcome of an online ping test, numbered from zero by default.
 */
namespace MelvoDor.NetworkAssistant.NetHelper
{
    public enum OnlineTestPingResult_PingStatus
    {
        None,
        Ping,
        Done
    }

    public enum OnlineTestPingResult_Result
    {
        None,
        PingPass,
        Timeout,
        Other
    }
}
