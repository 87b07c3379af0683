/*
 * Property bag for one ashx call: the target URL, the HTTP method, the compression and encryption
 * choice, and the client and session it carries.
 */
using System;

namespace MelvoDor.Ashx
{
    public class AshxRequest
    {
        public String AshxAction { get; set; }
        public String AshxClientIP { get; set; }
        public String AshxClientMac { get; set; }
        public AshxCompressType AshxCompressType { get; set; }
        public AshxEncryptionType AshxEncryptionType { get; set; }
        public HttpMethod Method { get; set; }
        public Guid SessionToken { get; set; }
        public String TargetUrl { get; set; }
    }
}
