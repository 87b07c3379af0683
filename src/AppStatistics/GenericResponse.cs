/*
 * Holds the raw response body text that AshxHelper returns.
 */
namespace MelvoDor.NetworkAssistant.AppStatistics
{
    public class GenericResponse
    {
        /// <summary>
        /// 服务器返回的响应正文
        /// </summary>
        public string Data { get; set; }
    }
}
