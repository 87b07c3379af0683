/*
 * Runs the statistics stub on a free loopback port, points AshxHelperBase at it and sends a GET
 * shaped like the app's statistics call through AshxHelper. It checks the update and the
 * advertisement decoded from the reply. It then checks that an unknown path surfaces as a
 * WebException carrying 404. The stub is stopped in finally, so a failed assert still frees the
 * port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MelvoDor.Ashx;
using MelvoDor.Json;
using MelvoDor.NetworkAssistant.AppStatistics;
using Xunit;

namespace NetworkAssistant.Tests
{
    public class StatisticsServerTests
    {
        [Fact]
        public void UpdateAndAdvertisementComeFromTheServer()
        {
            // Binding port 0 lets the OS choose a free port, and the probe is stopped at once so
            // the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new Stubs.StatisticsServer("http://127.0.0.1:" + port + "/",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notification.json"));
            server.Start();
            try
            {
                // Shaped as AppStatisticsAshx.AppStatisticsUrl builds it.
                AshxHelperBase.ApplicationServer = "127.0.0.1:" + port;
                var request = new AshxRequest
                {
                    AshxAction = String.Empty,
                    AshxClientIP = String.Empty,
                    AshxClientMac = String.Empty,
                    AshxCompressType = AshxCompressType.None,
                    AshxEncryptionType = AshxEncryptionType.None,
                    Method = HttpMethod.HttpGet,
                    SessionToken = default(Guid),
                    TargetUrl = "http://" + AshxHelperBase.ApplicationServer + "/auax/statisticshx.ashx?token=" + Guid.Empty +
                        "&an=" + AppStatisticsAshx.AppName + "&at=" + Guid.Empty + "&avn=" + AppStatisticsAshx.AppVersionName +
                        "&avc=" + AppStatisticsAshx.AppVersionCode + "&act=" + Guid.NewGuid()
                };

                // The reply nests JSON: ClientNotification.ObjectData is itself a JSON string,
                // which is decoded a second time as an Advertisement.
                var notification = JsonHelper.FromJson<ClientNotification>(AshxHelper.GetHttpAshxResponse(request).Data);
                var advertisement = JsonHelper.FromJson<Advertisement>(notification.ObjectData);

                Assert.Equal(6, notification.ClientUpdates.VersionCode);
                // The expected values are the literal contents of notification.json in the test's
                // base directory, so this URL does not follow the probed port.
                Assert.Equal("http://127.0.0.1:9101/download/NetworkAssistant.exe", notification.ClientUpdates.DownloadUrl);
                Assert.Equal(AdvertisementType.MessageBox, advertisement.AdvertisementType);
                Assert.Equal("这是一条示例广告信息.", advertisement.ObjectData);

                request.TargetUrl = "http://" + AshxHelperBase.ApplicationServer + "/auax/unknown.ashx";
                var error = Assert.Throws<WebException>(() => AshxHelper.GetHttpAshxResponse(request));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
