/*
 * Enumerations for notification kinds and advertisement display kinds used by the reply types,
 * each member with an explicit integer value.
 */
namespace MelvoDor.NetworkAssistant.AppStatistics
{
    public enum ClientNotificationType
    {
        Normal = 0,

        Update = 1,

        Message = 2,
        
        Advertisement = 3,
    }

    public enum AdvertisementType
    {
        Normal = 0,

        Banner = 1,

        MessageBox = 2,

        Window = 3,

        Link = 4,
    }
}
