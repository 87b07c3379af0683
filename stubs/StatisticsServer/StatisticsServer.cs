/*
 * Stand-in for the statistics, update and advertisement server that AppStatisticsAshx calls; the
 * real server is the maker's and cannot be had. It answers GET /auax/statisticshx.ashx with the
 * ClientNotification JSON read from notification.json on every request, and 404 on any other path.
 * Start: StatisticsServer.exe [prefix] [notification.json], by default http://127.0.0.1:9101/ and
 * the notification.json beside the exe.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class StatisticsServer
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_NotificationPath;

        public StatisticsServer(string prefix, string notificationPath)
        {
            m_Listener.Prefixes.Add(prefix);
            m_NotificationPath = notificationPath;
        }

        public void Start()
        {
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    if (context.Request.Url.AbsolutePath != "/auax/statisticshx.ashx")
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(m_NotificationPath, Encoding.UTF8));
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:9101/";
            string notificationPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notification.json");
            new StatisticsServer(prefix, notificationPath).Start();
            Console.WriteLine("Statistics stand-in listening on " + prefix + ", serving " + notificationPath);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
