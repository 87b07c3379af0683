/*
 * Sends ICMP echo requests on background threads in two modes. One is a continuous ping to a
 * single host until stopped. The other is a route trace that raises the TTL by one per hop until
 * the target answers, the TTL limit is passed, or the trace is stopped. Each mode has its own
 * flag: the Async starter refuses to start while the flag is set, the worker loops or recurses
 * while it stays set, and the End method only clears it. Results leave through events raised on
 * the worker thread, and PingData, PingDelay, PingTimeout and MaxTtl are read on every send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;

/// <summary>
/// 功能类. 网络类.
/// 路由追踪.
/// </summary>

namespace MelvoDor.NetworkAssistant.NetHelper
{
    /// <summary>
    /// One entry of the continuous ping history, where Reply is null for every reply that was not a
    /// success.
    /// </summary>
    public class PingInfo
    {
        public int ReplyIndex { get; set; }
        public PingReply Reply { get; set; }
    }

    public class TraceRoute
    {
        /// <summary>
        /// Handlers run on the background thread, so WPF controls have to be updated through their
        /// Dispatcher.
        /// </summary>
        public event Action<string> OnMessage;
        public event Action<PingReply, string> OnEcho;
        public event Action<Exception> OnException;



        /// <summary>
        /// Sent as ASCII, so these 32 characters make a 32-byte payload, and any non-ASCII
        /// character is sent as '?'.
        /// </summary>
        public string PingData { get; set; } = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
        /// <summary>
        /// ComplexPing and AsyncGetTraceRoute overwrite this with the TTL passed to them.
        /// </summary>
        public int MaxTtl { get; set; } = 32;

        /// <summary>
        /// Milliseconds slept before every send in both modes, and a value of 0 or less skips the
        /// wait.
        /// </summary>
        public int PingDelay { get; set; } = 1000;

        public int PingTimeout { get; set; } = 2000;

        private bool m_PingFlag;
        private Thread m_PingThread;

        public bool PingFlag
        {
            get
            {
                return m_PingFlag;
            }
        }

        /// <summary>
        /// Cleared when a continuous run starts, and ReplyIndex is the count before adding, so
        /// entries are numbered from 0.
        /// </summary>
        private List<PingInfo> m_PingInfoList = new List<PingInfo>();

        public List<PingInfo> PingInfoList
        {
            get { return m_PingInfoList; }
        }

        public PingReply m_LastPingReply;
        public PingReply LastPingReply
        {
            get
            {
                return m_LastPingReply;
            }
        }

        #region 函数
        /// <summary>
        /// Only clears the flag, so the worker first finishes its current ComplexPing, which with
        /// the defaults can take up to 1000 ms of delay plus 2000 ms of timeout.
        /// </summary>
        public void EndAsyncComplexPing()
        {
            m_PingFlag = false;
        }

        public void AsyncComplexPing(string hostNameOrAddress)
        {
            AsyncComplexPing(hostNameOrAddress, MaxTtl);
        }

        public void AsyncComplexPing(string hostNameOrAddress, int ttl)
        {
           // A second call while a run is active is ignored, and the flag is set before the thread
           // starts so the run counts as active at once.
           if (m_PingFlag)
            {
                return;
            }
            m_PingFlag = true;
            // A worker of the previous run that has not yet seen its flag cleared stops at its next
            // check, since it is no longer m_PingThread, and the new worker waits for it first.
            Thread previous = m_PingThread;

            Thread thd = new Thread(new ThreadStart(() =>
            {
                // As a background thread it does not keep the process alive when the application
                // exits.
                Thread.CurrentThread.IsBackground = true;
                previous?.Join();

                m_PingInfoList.Clear();
                OnMessage?.Invoke(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + "开始 Ping" + Environment.NewLine + "目标主机 - " + hostNameOrAddress);

                while (m_PingFlag && m_PingThread == Thread.CurrentThread)
                {
                    // Each pass sends one echo, and only the flag or a newer run ends the loop,
                    // since there is no count limit.
                    ComplexPing(hostNameOrAddress, ttl);
                }
                OnMessage?.Invoke(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + "完成 Ping");
            }));
            m_PingThread = thd;
            thd.Start();
        }

        public void ComplexPing(string hostNameOrAddress, int ttl)
        {
            // The TTL passed in is stored in MaxTtl, so it stays there for a later route trace
            // that does not pass its own limit.
            MaxTtl = ttl;
            // 等待 PingDelay
            if (PingDelay > 0)
            {
                Thread.Sleep(PingDelay);
            }
            // 实例化
            Ping _ping = new Ping();
            // Ping 携带数据(Buffer)
            byte[] buffer = Encoding.ASCII.GetBytes(PingData);
            // Ping 返回值
            PingReply reply = null;
            try
            {
                // Ping 携带选项
                PingOptions options = new PingOptions(MaxTtl, true);
                reply = _ping.Send(hostNameOrAddress, PingTimeout, buffer, options);
            }
            catch (Exception exp)
            {
                // When the options (a TTL of 0 or less) or the send throw, only OnException fires,
                // and nothing is added to the history or to LastPingReply.
                OnException?.Invoke(exp);
                return;
            }
            finally
            {
                _ping.Dispose();
            }


            // Ping 返回值配置
            if (reply.Status == IPStatus.Success)
            {
                m_LastPingReply = reply;
                m_PingInfoList.Add(new PingInfo() { ReplyIndex = m_PingInfoList.Count, Reply = reply });
                // Ping 成功
                string echo = m_PingInfoList.Count.ToString() + "  " + reply.Address?.ToString() + "  data=" + reply.Buffer.Length.ToString() + "bytes";
                if (reply.Options != null)
                {
                    echo = echo + "  分片=" + (reply.Options.DontFragment ? "是" : "否") + "  ttl=" + reply.Options.Ttl.ToString();
                }
                echo = echo + "  time = " + reply.RoundtripTime.ToString() + "ms";
                OnEcho?.Invoke(reply, echo);
            }
            else
            {
                // A failed reply is still kept as LastPingReply but is stored as null in the
                // history.
                m_LastPingReply = reply;
                m_PingInfoList.Add(new PingInfo() { ReplyIndex = m_PingInfoList.Count, Reply = null });
                // Ping 失败
                string echo = string.Empty;
                string status = (reply != null ? reply.Status.ToString() : "null");
                switch (status)
                {
                    case "null":
                        echo = "PingReply = null";
                        break;
                    case "TtlExpired":
                        echo = m_PingInfoList.Count.ToString() + "  " + (reply.Address == null ? "" : reply.Address.ToString()) + "  data=" + reply.Buffer.Length.ToString() + "bytes";
                        echo = echo + "  " + status.ToString() + " ( TTL过期 )" + "  time = " + reply.RoundtripTime.ToString() + "ms";
                        break;
                    case "TimedOut":
                        echo = m_PingInfoList.Count.ToString() + "  " + status.ToString() + " ( 超时 )";
                        break;
                    default:
                        // Other statuses are shown by their IPStatus name only.
                        echo = m_PingInfoList.Count.ToString() + "  " + "PingReply Status = " + status;
                        break;
                }
                OnEcho?.Invoke(reply, echo);
            }


        }

        #endregion

        #region 路由追踪
        /// <summary>
        /// 操作标志.
        /// </summary>
        private bool m_TraceRouteFlag;

        public bool TraceRouteFlag
        {
            get
            {
                return m_TraceRouteFlag;
            }
        }

        /// <summary>
        /// 记录当前追踪 TTL. 程序用, 成功路由追踪后返回index.
        /// </summary>
        public int TraceRouteIndex { get; set; }

        /// <summary>
        /// 结束路由追踪.
        /// 目的为退出异步追踪过程.
        /// </summary>
        public void EndAsyncGetTraceRoute()
        {
            // Only clears the flag, so the trace stops at the start of the next hop, once the
            // current Send has returned.
            m_TraceRouteFlag = false;
        }


        /// <summary>
        /// 启动异步路由追踪.
        /// 目的为消除路由追踪时无法手动退出.
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        public void AsyncGetTraceRoute(string hostNameOrAddress)
        {
            AsyncGetTraceRoute(hostNameOrAddress, MaxTtl);
        }
        /// <summary>
        /// 启动异步路由追踪.
        /// 目的为消除路由追踪时无法手动退出.
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <param name="maxTtl"></param>
        public void AsyncGetTraceRoute(string hostNameOrAddress, int maxTtl)
        {
            if (m_TraceRouteFlag)
            {
                return;
            }
            m_TraceRouteFlag = true;
            // Set before the thread starts, so the limit check in GetTraceRoute sees this value.
            MaxTtl = maxTtl;
            Thread thd = new Thread(new ThreadStart(() =>
                 {
                     Thread.CurrentThread.IsBackground = true;
                     OnMessage?.Invoke(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + "开始路由追踪" + Environment.NewLine + "目标主机 - " + hostNameOrAddress);
                     // The returned addresses are discarded here, and each hop reaches the UI only
                     // through OnEcho.
                     GetTraceRoute(hostNameOrAddress);
                     OnMessage?.Invoke(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + "完成路由追踪");
                 }));
            thd.Start();
        }
        /// <summary>
        ///  追踪路由.
        ///  递归方式.
        ///  启动入口函数.
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <returns></returns>
        public IEnumerable<IPAddress> GetTraceRoute(string hostNameOrAddress)
        {
            // Tracing always starts at TTL 1, with one recursive call per hop.
            return GetTraceRoute(hostNameOrAddress, 1);
        }
        /// <summary>
        /// 追踪路由.
        /// 递归方式.
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <param name="ttl"></param>
        /// <returns></returns>
        private IEnumerable<IPAddress> GetTraceRoute(string hostNameOrAddress, int ttl)
        {
            // Each call returns its own hop followed by the hops from deeper calls, so the list is
            // ordered by TTL.
            var result = new List<IPAddress>();

            // 手动终止状态
            if (m_TraceRouteFlag == false)
            {
                // Checked before every hop, so a cleared flag stops the trace between hops.
                m_TraceRouteFlag = false;
                OnEcho?.Invoke(null, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  手动中断执行, 未到达最终目标地址.");
                return result;
            }

            //由用户决定是否设置追踪的最大TTL
            if (ttl > MaxTtl)
            {
                // With MaxTtl 32, hops 1 to 32 are sent and the call for 33 stops here, clearing
                // the flag so a new trace can start.
                m_TraceRouteFlag = false;
                OnEcho?.Invoke(null, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  追踪已停止, 已达到设定的最大TTL值, 未到达最终目标地址.");
                return result;
            }

            //等待 PingDelay
            if (PingDelay > 0)
            {
                Thread.Sleep(PingDelay);
            }

            //C#自带Ping类初始化
            var pingHops = new Ping();

            //同时创建PingOptions类型，ping的时候设置TTL
            var pingOptionsHops = new PingOptions(ttl, true);

            //在.NET中,字符串编码与二进制序列间的转换是通过Encoding族群来实现的
            byte[] buffer = Encoding.ASCII.GetBytes(PingData);

            //Ping返回值
            PingReply replyHops = null;

            try
            {
                replyHops = pingHops.Send(hostNameOrAddress, PingTimeout, buffer, pingOptionsHops);
            }
            catch (Exception exp)
            {
                // A send exception ends the trace and clears the flag for the next run. It returns
                // null, which the calling level skips at its null check, so the hops found so far
                // are kept.
                m_TraceRouteFlag = false;
                OnException?.Invoke(exp);
                return null;
            }
            finally
            {
                pingHops.Dispose();
            }

            // 判断是否成功ping通
            if (replyHops.Status == IPStatus.Success)
            {
                // The target itself answered, so the trace ends and the flag is cleared for the
                // next run.
                m_TraceRouteFlag = false;
                // 成功ping通
                OnEcho?.Invoke(replyHops, "Ttl=" + ttl.ToString() + "  " + replyHops.RoundtripTime.ToString() + "ms - " + replyHops.Address.ToString());
                result.Add(replyHops.Address);
            }
            else if (replyHops.Status == IPStatus.TtlExpired || replyHops.Status == IPStatus.TimedOut)
            {
                // 到达目标或超时
                if (replyHops.Status == IPStatus.TtlExpired)
                {
                    OnEcho?.Invoke(replyHops, "Ttl=" + ttl.ToString() + "  " + replyHops.RoundtripTime.ToString() + "ms - " + replyHops.Address.ToString());
                    result.Add(replyHops.Address);
                }
                if (replyHops.Status == IPStatus.TimedOut)
                {
                    OnEcho?.Invoke(replyHops, "Ttl=" + ttl.ToString() + "  TimedOut ( 超时 )");
                    // Adding an entry for a silent hop too keeps list position i matched to TTL
                    // i+1.
                    result.Add(replyHops.Address);
                }

                // 递归下一条
                IEnumerable<IPAddress> res = null;
                // Recursion continues only after TtlExpired or TimedOut.
                res = GetTraceRoute(hostNameOrAddress, ttl + 1);
                if (res != null)
                {
                    result.AddRange(res);
                }

            }
            else
            {
                // Any other status, such as DestinationHostUnreachable, ends the trace and clears
                // the flag for the next run.
                m_TraceRouteFlag = false;
                OnEcho?.Invoke(replyHops, "Ttl=" + ttl.ToString() + "  PingReply Status = " + replyHops.Status.ToString());
            }
            return result;
        }

        #endregion

    }


}
