namespace MelvoDor.NetworkAssistant.AppStatistics
{
    public class GenericResponse
    {
    }
}
