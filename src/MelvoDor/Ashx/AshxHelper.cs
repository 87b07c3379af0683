using System;
using MelvoDor.NetworkAssistant.AppStatistics;

namespace MelvoDor.Ashx
{
    public enum AshxCompressType
    {
        None = 0,

        GZip = 1,
    }

    public enum AshxEncryptionType
    {
        /// <summary>
        /// 不加密
        /// </summary>
        None = 0,

        /// <summary>
        /// 异或加密
        /// </summary>
        Xor = 1,

        /// <summary>
        /// MD5加密,不可反解
        /// </summary>
        Md5 = 2,

        /// <summary>
        /// RSA加密
        /// </summary>
        Rsa = 3,

        /// <summary>
        /// Base64加密
        /// </summary>
        Base64 = 4
    }

    public enum HttpMethod
    {
        /// <summary>
        /// Get
        /// </summary>
        HttpGet = 1,

        /// <summary>
        /// Post
        /// </summary>
        HttpPost = 2
    }

    public enum AshxResponseMsg
    {
        /// <summary>
        /// 正常返回
        /// </summary>
        OK = 1,

        /// <summary>
        /// 报告错误
        /// </summary>
        Fail = 2,

        /// <summary>
        /// 报告错误
        /// </summary>
        Error = 3,

        /// <summary>
        /// 运行时发生异常
        /// </summary>
        Exception = 4
    }

    public static class AshxInnerExceptionMessage
    {
        public const string Ok = @"AshxResponseMsg-Ok";

        public const string Fail = @"AshxResponseMsg-Fail";

        public const string Error = @"AshxResponseMsg-Error";

        public const string Exception = @"AshxResponseMsg-Exception";

        public const string NoMatch = @"AshxResponseMsg-NoMatch";
    }

    public class AshxHelperBase
    {
        /// <summary>
        /// 后台服务器地址, 形如 host:port
        /// </summary>
        public static string ApplicationServer { get; set; }
    }

    public class AshxHelper : AshxHelperBase
    {
        /// <summary>
        /// 以请求的 Method 访问 TargetUrl, 把响应正文作为文本放入 Data.
        /// 服务器返回错误状态时抛出 WebException.
        /// </summary>
        public static GenericResponse GetHttpAshxResponse(AshxRequest request)
        {
            var webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(request.TargetUrl);
            webRequest.Method = request.Method == HttpMethod.HttpPost ? "POST" : "GET";
            using (var webResponse = webRequest.GetResponse())
            using (var reader = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                return new GenericResponse() { Data = reader.ReadToEnd() };
            }
        }
    }
}
