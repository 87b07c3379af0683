/*
 * Gets a client token, keeps it in a config file, then reports the app's identity to a statistics
 * endpoint and passes any reply on to subscribers. AppStatisticsUrl first reads the token from the
 * file's first line or makes a new one, then rewrites the file with it. After that, a background
 * thread waits, sends a GET request carrying the app fields and the token in the query string, and
 * parses the JSON reply into a ClientNotification. An advertisement or update item in the reply is
 * passed to the matching static event. All of this state lives in static fields, so each call
 * reads and overwrites the same values.
 */
using System;
using MelvoDor.Json;
using MelvoDor.Ashx;
using MelvoDor.NetworkAssistant.NetHelper;
using Newtonsoft.Json;

namespace MelvoDor.NetworkAssistant.AppStatistics
{
    public class AppStatisticsAshx
    {
        /// <summary>
        /// 调用 statisticshx.ashx 后台接收客户端反馈信息
        /// </summary>
        public static void AppStatisticsUrl()
        {
            // Any failure while reading or writing the config file shows its message and returns
            // before the worker thread is created, so no report is sent.
            try
            {
                string configPath = AppPath.GetPathConfig();

                if (System.IO.File.Exists(configPath))
                {
                    string[] configLines = System.IO.File.ReadAllLines(configPath);
                    if (configLines.Length > 0)
                    {
                        try
                        {
                            // Guid.Parse throws on a malformed first line, and the catch below
                            // replaces that with a fresh token. A token equal to default(Guid) is
                            // treated as absent and replaced too.
                            AppClientToken = Guid.Parse(configLines[0]);
                            if (AppClientToken == default(Guid))
                            {
                                AppClientToken = Guid.NewGuid();
                            }
                        }
                        catch
                        {
                            AppClientToken = Guid.NewGuid();
                        }
                    }
                    else
                    {
                        AppClientToken = Guid.NewGuid();
                    }
                }
                else
                {
                    AppClientToken = Guid.NewGuid();
                }

                // The file is rewritten on every call, so it ends up holding only the token and
                // any extra lines are dropped.
                if (System.IO.File.Exists(configPath) == true)
                {
                    System.IO.File.Delete(configPath);
                }

                System.IO.File.WriteAllText(configPath, AppClientToken.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }

            System.Threading.Thread thread = new System.Threading.Thread(delegate()
            {
                try
                {
                    // Marking the thread as background means it does not keep the process alive at
                    // exit.
                    System.Threading.Thread.CurrentThread.IsBackground = true;
                    // The report is held back by m_AshxPostDelay milliseconds (2000) before any
                    // network call.
                    System.Threading.Thread.Sleep(m_AshxPostDelay);

                    // This sets a static shared by every AshxHelperBase user, so the configured
                    // server replaces any value set elsewhere.
                    AshxHelperBase.ApplicationServer = m_ApplicationServer;

                    // The query fields are token = save token, an = app name, at = app token, avn
                    // = version name, avc = version code and act = client token.
                    string CallUrl = "http://" + AshxHelperBase.ApplicationServer +
                        "/auax/statisticshx.ashx?token=" + guid_SaveToken.ToString() +
                        "&an=" + AppName +
                        "&at=" + guid_AppToken.ToString() +
                        "&avn=" + AppVersionName +
                        "&avc=" + AppVersionCode +
                        "&act=" + AppClientToken.ToString();

                    // GetHttpAshxResponse reads only TargetUrl and Method from this request; the
                    // other fields are carried along unused by it.
                    var request = new AshxRequest 
                    {
                        AshxAction = String.Empty,
                        AshxClientIP = NetCore.EthernetAddress(),
                        AshxClientMac = String.Empty,
                        AshxCompressType = AshxCompressType.None,
                        AshxEncryptionType = AshxEncryptionType.None,
                        Method = HttpMethod.HttpGet,
                        SessionToken = default(Guid),
                        TargetUrl = CallUrl
                    };

                    // This throws WebException on an error status. The empty catch below swallows
                    // it and any parse failure, so a failed report is silently dropped.
                    var response = AshxHelper.GetHttpAshxResponse(request);

                    // ObjectData is itself a JSON string, so it is parsed a second time into an
                    // Advertisement.
                    var notification = JsonHelper.FromJson<ClientNotification>(response.Data);
                    
                    if(notification.ObjectData != null)
                    {
                        var advertisement = JsonHelper.FromJson<Advertisement>(notification.ObjectData);
                        // Handlers run on this worker thread, so UI code in them must marshal to
                        // the dispatcher.
                        if (OnAdvertisement != null)
                        {
                            OnAdvertisement(advertisement);
                        }
                    }

                    if (notification.ClientUpdates != null)
                    {
                        if (OnClientUpdates != null)
                        {
                            OnClientUpdates(notification.ClientUpdates);
                        }
                    }
                }
                catch { }
            });

            thread.Start();
        }

        static Guid guid_AppToken = Guid.Parse("00000000-0000-0000-0000-000000000000");
        static Guid guid_SaveToken = Guid.Parse("00000000-0000-0000-0000-000000000000");

        public static string AppName = "示例网络助手";

        public static string AppVersionName = "1.0.5";

        public static Int32 AppVersionCode = 5;

        /// <summary>
        /// Set by AppStatisticsUrl before the worker starts and sent as the act field.
        /// </summary>
        public static Guid AppClientToken = default(Guid);

        /// <summary>
        /// Delay in milliseconds before the worker contacts the server.
        /// </summary>
        static Int32 m_AshxPostDelay = 2000;

        /// <summary>
        /// This is read once at type initialization from the ApplicationServer app setting, with a
        /// fixed host:port fallback when the setting is missing.
        /// </summary>
        static string m_ApplicationServer = System.Configuration.ConfigurationManager.AppSettings["ApplicationServer"] ?? "203.0.113.10:9101";

        /// <summary>
        /// Raised on the worker thread when the reply carries ObjectData.
        /// </summary>
        public static event Action<Advertisement> OnAdvertisement;

        /// <summary>
        /// Raised on the worker thread when the reply carries ClientUpdates.
        /// </summary>
        public static event Action<ClientUpdatesItem> OnClientUpdates;
    }

    /// <summary>
    /// Shape of the JSON reply. Only ClientUpdates and ObjectData are read here; a null in either
    /// skips its event.
    /// </summary>
    public class ClientNotification
    {        
        public ClientNotificationType ClientNotificationType
        {
            get;
            set;
        }

        public Guid ClientToken
        {
            get;
            set;
        }

        public ClientUpdatesItem ClientUpdates
        {
            get;
            set;
        }

        /// <summary>
        /// Holds nested JSON that is parsed again into an Advertisement.
        /// </summary>
        public string ObjectData
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Passed whole to OnClientUpdates; none of its fields are read in this code.
    /// </summary>
    public class ClientUpdatesItem
    {
        public Int32 UpdateId
        {
            get;
            set;
        }

        public string UpdateName
        {
            get;
            set;
        }

        public Guid TargetToken
        {
            get;
            set;
        }
        
        public Guid UpdateToken
        {
            get;
            set;
        }

        public Int32 ForceUpdating
        {
            get;
            set;
        }

        public string NoteTips
        {
            get;
            set;
        }

        public string ServerVersion
        {
            get;
            set;
        }

        public string ClientVersion
        {
            get;
            set;
        }

        public string ClientVersionMinimum
        {
            get;
            set;
        }

        public Int32 VersionCode
        {
            get;
            set;
        }

        public string VersionName
        {
            get;
            set;
        }

        public string DownloadUrl
        {
            get;
            set;
        }

        public string UpdateList
        {
            get;
            set;
        }

        public string ExtraData
        {
            get;
            set;
        }

        public DateTime ServerTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Built from ClientNotification.ObjectData and handed to OnAdvertisement.
    /// </summary>
    public class Advertisement
    {
        /// <summary>
        /// The initializer yields Link unless deserialization sets another value.
        /// </summary>
        public AdvertisementType AdvertisementType
        {
            get;
            set;
        } = AdvertisementType.Link;

        public Guid ClientToken
        {
            get;
            set;
        }

        public string AdUrlLink
        {
            get;
            set;
        }

        public string ObjectData
        {
            get;
            set;
        }
    }
}
