/*
 * Runs the main window of a ping tool with four ping lanes side by side. Each lane is one
 * TraceRoute instance in m_TraceRouteList, tied to window controls that it finds by name, using
 * the lane number as the suffix. On load the window hooks the update and advertisement notices,
 * builds the lanes, routes their echo, message and error events onto the UI thread, shows the
 * local network details and starts a one-second clock. Buttons start, stop, clear or save one
 * lane, or start all lanes, either together or one address after another on a background thread.
 * Settings, lane texts and window placement are read from a JSON file in the constructor and
 * written back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;

using MelvoDor.NetworkAssistant.NetHelper;
using MelvoDor.NetworkAssistant.AppStatistics;


namespace MelvoDor.NetworkAssistant
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The value drives the lane loops, the column layout in window_SizeChanged and the address
        /// caps in Start All and the address list handler. Each lane index from 0 to 3 needs
        /// matching named controls such as tbx_Result_N, tbx_TargetAddress_N and gbx_result_N.
        /// FindName returns null for a missing name, and that lane's text is then skipped.
        /// </summary>
        private const int m_TraceRouteCount = 4;                                    // 默认路线个数
        /// <summary>
        /// Filled once in window_Loaded, with each position equal to the lane's TraceRouteIndex. A
        /// lane number taken from a button name or a loop counter therefore indexes straight into
        /// the list. A handler that indexes it before window_Loaded has run finds it empty.
        /// </summary>
        private List<TraceRoute> m_TraceRouteList = new List<TraceRoute>();         // 路由线路
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so OnTimedEvent can write the status
        /// labels directly without Invoke.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;           // 定时器
        private DateTime AppLoadTime = DateTime.Now;                                // 程序加载时间
        /// <summary>
        /// Shared by the UI thread and the sequence worker. Start All sets it to true when a
        /// sequence run begins, and btn_StopAll_Click or the finishing worker clears it. While it
        /// is true, further sequence-mode Start All clicks return at once.
        /// </summary>
        private bool m_ThreadRunningFlag = false;                                   // 线程运行标志
        /// <summary>
        /// The sequence worker compares itself with this field before each address, so a worker
        /// that a newer run has replaced stops instead of running alongside it.
        /// </summary>
        private Thread m_SequenceThread;                                            // 顺序模式线程



        /// <summary>
        /// Settings are read only after InitializeComponent because AppSettingsRead writes into the
        /// named controls and the window bounds. The TraceRoute lanes do not exist yet, so restored
        /// lane texts are plain text until a lane is started.
        /// </summary>
        public MainWindow()
        {
            // 初始化应用程序
            InitializeComponent();

            // 读取应用程序配置
            AppSettingsRead();
        }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // 只试用到 2024-01-01
            if(DateTime.Now > DateTime.Parse("2024-01-01 00:00:00"))
            {
                MessageBox.Show("软件已过期. 请下载使用新版本.", "错误", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
                // Shutdown does not end this method by itself, so the return keeps the handlers,
                // lanes and timer below from being set up.
                return;
            }


            // 设置最新消息事件
            AppStatisticsAshx.OnClientUpdates += (update) =>
            {
                // The notice is handled through the window's Dispatcher so that the message boxes
                // run on the UI thread. Invoke is synchronous, so the caller waits until the user
                // has answered.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // 如果版本码 <= 客户端版本码, 退出
                    if (update.VersionCode <= AppStatisticsAshx.AppVersionCode)
                        return;

                    // 有新版本
                    string strTips = ""
                        + "发现新版本:" + Environment.NewLine
                        + "最新版本: " + update.VersionName + Environment.NewLine
                        + "当前版本: " + AppStatisticsAshx.AppVersionName + Environment.NewLine
                        + Environment.NewLine
                        + "新版本特性:" + Environment.NewLine
                        + update.NoteTips + Environment.NewLine
                        + Environment.NewLine
                        + "单击确定按钮将打开默认浏览器转到新版本下载页面." + Environment.NewLine
                        + "单击取消按钮将取消更新." + Environment.NewLine;

                    // Cancel ends here. OK falls through to the URL checks below.
                    if (MessageBox.Show(this, strTips, "更新", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                        return;

                    // A blank or empty download URL only gets a plain message, and nothing is
                    // launched.
                    if (string.IsNullOrWhiteSpace(update.DownloadUrl))
                    {
                        MessageBox.Show("新版本下载连接失效, 请自行更新最新版本.");
                        return;
                    }
                    if (update.DownloadUrl.StartsWith("http://") || update.DownloadUrl.StartsWith("https://"))
                    {
                        System.Diagnostics.Process.Start(update.DownloadUrl);
                        return;
                    }

                    MessageBox.Show("无法使用浏览器打开" + Environment.NewLine + update.DownloadUrl);

                    return;
                }));

            };

            // 设置广告信息事件
            AppStatisticsAshx.OnAdvertisement += (ad) =>
            {
                // Same pattern as the update notice: the body runs on the UI thread, and the
                // caller blocks until it returns.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // 如果客户端 TOKEN 与广告信息 TOKEN 不一致, 退出
                    if (ad.ClientToken != Guid.Empty && ad.ClientToken != AppStatisticsAshx.AppClientToken)
                        return;

                    // Normal and Banner both put the text into the EULA link label's Content.
                    // MessageBox shows the text in a box owned by this window. Window, Link and
                    // any other type do nothing. In every handled case, blank ObjectData leaves
                    // the window unchanged.
                    switch (ad.AdvertisementType)
                    {
                        case AdvertisementType.Normal:
                            if (string.IsNullOrWhiteSpace(ad.ObjectData))
                                break;
                            this.linkLabelOpenEULA.Content = ad.ObjectData;
                            break;

                        case AdvertisementType.Banner:
                            if (string.IsNullOrWhiteSpace(ad.ObjectData))
                                break;
                            this.linkLabelOpenEULA.Content = ad.ObjectData;
                            break;

                        case AdvertisementType.MessageBox:
                            if (string.IsNullOrWhiteSpace(ad.ObjectData))
                                break;
                            MessageBox.Show(this, ad.ObjectData);
                            break;

                        case AdvertisementType.Window:
                            break;

                        case AdvertisementType.Link:
                            break;

                        default:
                            break;
                    }
                }));
            };

            // 设置版本统计信息
            AppStatisticsAshx.AppStatisticsUrl();


            // 设置窗口标题
            this.Title = AppStatisticsAshx.AppName + "  v" + AppStatisticsAshx.AppVersionName;

            // 设置更新信息提示
            this.tbx_UpdateLog.Text += ""
                + "2022-07-04  V1.0.5" + "\n"
                + "a. 增加了批量群 ping 功能. 可快速批量检测某一网段内主机在线情况." + "\n"
                + "b. 增加了在线检测新版本功能, 方便用户及时获得最新版本功能." + "\n"
                + "c. 修正了部分 bug." + "\n"
                + "========" + "\n"
                + "2022-03-03  V1.0.4" + "\n"
                + "a. 修正了在部分机器上无法正确获取本机网络参数的 bug." + "\n"
                + "========" + "\n"
                + "2022-03-01  V1.0.3" + "\n"
                + "a. 修正了在部分机器上闪退的问题." + "\n"
                + "b. 修正了在小屏幕电脑上运行时窗口超出显示区无法点击的问题." + "\n"
                + "c. 去掉了附属的dll, 程序变成只有一个执行体. 绿色运行方便使用." + "\n"
                + "========" + "\n"
                + "2022-02-23  V1.0.2" + "\n"
                + "a. 增加保存配置功能, 软件启动时设置保持与上次关闭时一致." + "\n"
                + "b. 增加恢复默认按钮, 可以恢复程序界面到初次运行时状态." + "\n"
                + "c. 增加保存窗口大小位置功能. 软件启动时窗口的大小和位置与上次关闭时一致." + "\n"
                + "========" + "\n"
                + "2022-02-20  V1.0.1" + "\n"
                + "a. 基础版本, 支持批量ping. 路由追踪等功能." + "\n"
                + ""
                ;


            // 初始化路由追踪多条路线
            for (int i = 0; i < m_TraceRouteCount; i++)
            {
                // tr is declared inside the loop, so each lambda below captures its own lane
                // rather than the last one. TraceRouteIndex then picks that lane's controls by
                // name suffix and its slot in m_TraceRouteList.
                TraceRoute tr = new TraceRoute();
                tr.TraceRouteIndex = i;

                // 路由线路每次Ping结果
                tr.OnEcho += (reply, echo) =>
                {
                    // 跨线程操作
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 路由线路PingIP信息
                        object txt_ip = this.FindName("tbx_TargetIP_" + tr.TraceRouteIndex.ToString());
                        // The target IP box is updated only when the last reply succeeded. A
                        // failed or missing reply leaves the previously shown address in place.
                        if (tr.LastPingReply != null && tr.LastPingReply.Status == System.Net.NetworkInformation.IPStatus.Success && txt_ip != null)
                        {
                            ((TextBox)txt_ip).Text = tr.LastPingReply.Address.ToString();
                        }

                        // 路由线路PingECHO
                        object tex_result = this.FindName("tbx_Result_" + tr.TraceRouteIndex.ToString());
                        if (tex_result != null)
                        {
                            TextBox result = (TextBox)tex_result;
                            // Each echo is appended as a new line, so the result box grows for as
                            // long as the lane runs, until it is cleared.
                            result.Text += echo + System.Environment.NewLine;
                        }

                        // 路由线路Ping数值统计信息
                        this.SetTargetResultInfo(tr.TraceRouteIndex);

                        // 如果不无限Ping并且Ping超过次数, 停止Ping线程
                        if (this.cbx_PingNoLimited.IsChecked != true)
                        {
                            // The count limit applies only when unlimited ping is off. The lane
                            // stops once its PingInfoList holds at least this many entries, and
                            // goes on while the count box holds no number.
                            int Count;
                            if (int.TryParse(this.tbx_PingCount.Text, out Count) && this.m_TraceRouteList[tr.TraceRouteIndex].PingInfoList.Count >= Count)
                            {
                                // Worked example: with the count box at 4, the echo that brings
                                // PingInfoList to four entries ends the lane. This check runs
                                // after an echo has been appended, so a box value of 0 or below
                                // ends the lane at its first echo.
                                this.m_TraceRouteList[tr.TraceRouteIndex].EndAsyncComplexPing();
                            }
                        }
                    }));
                };

                // 路由线路消息
                tr.OnMessage += (msg) =>
                {
                    // 跨线程操作
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 路由线路PingECHO
                        object tex_result = this.FindName("tbx_Result_" + tr.TraceRouteIndex.ToString());
                        if (tex_result != null)
                        {
                            TextBox result = (TextBox)tex_result;
                            result.Text += msg + System.Environment.NewLine;
                        }

                        // Messages also refresh the statistics line, so the totals stay current
                        // even when no echo event comes with the change.
                        this.SetTargetResultInfo(tr.TraceRouteIndex);
                    }));
                };

                // 路由线路错误
                tr.OnException += (ex) =>
                {
                    // 跨线程操作
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 路由线路PingECHO
                        object tex_result = this.FindName("tbx_Result_" + tr.TraceRouteIndex.ToString());
                        // Errors only append the exception's message. The statistics line is not
                        // refreshed here.
                        if (tex_result != null)
                        {
                            TextBox result = (TextBox)tex_result;
                            result.Text += ex.Message + System.Environment.NewLine;
                        }
                    }));
                };

                // 添加到路由线路列表
                this.m_TraceRouteList.Add(tr);
            }

            // 显示本机网络信息
            SetLocalNetworkInfo();


            // 设定定时器
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            // Tick goes to OnTimedEvent, which rewrites the clock and uptime labels.
            dispatcherTimer.Tick += new EventHandler(OnTimedEvent);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            // The first tick comes one interval after Start, so for the first second the labels
            // show whatever text they had before.
            dispatcherTimer.Start();
        }

        /// <summary>
        /// 窗口缩放事件
        /// </summary>
        private void window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 显示区宽度减去左右CONTRAL的边边宽度减去中间的间隔，得到实际窗口区的宽度，然后单个窗口的宽度
            Double winWidth = (this.ActualWidth - 20 - (m_TraceRouteCount - 1) * 5) * 1 / m_TraceRouteCount - 4;

            // Worked example with ActualWidth 1000: winWidth = (1000 - 20 - 3*5) / 4 - 4 = 237.25.
            // Lane 0 sits at Left 10, lane 1 at 10 + 242.25 = 252.25 and lane 3 at 736.75, so the
            // four boxes and their 5-unit gaps span from 10 to 974.
            for (int i = 0; i < m_TraceRouteCount; i++)
            {
                Double Left = 10 + (winWidth + 5) * i;

                // 获取相应的组件
                object gbx_result = this.FindName("gbx_result_" + i.ToString());

                // 设置宽度
                if (gbx_result != null)
                {
                    GroupBox gbx = (GroupBox)gbx_result;
                    gbx.Width = winWidth;

                    // 设置位置
                    Thickness thickness = gbx.Margin;
                    // Thickness is a struct, so the whole value is copied, changed and assigned
                    // back. Top, right and bottom margins keep their current values.
                    thickness.Left = Left;
                    gbx.Margin = thickness;
                }
            }
        }

        /// <summary>
        /// 定时时间
        /// </summary>
        private void OnTimedEvent(Object sender, EventArgs e)
        {
            // 设置标签
            tssl_Time.Text = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss dddd");

            // 设置程序运行时间标签
            TimeSpan ts = DateTime.Now - AppLoadTime;
            // Worked example: 1 day, 3 hours, 7 minutes and 5 seconds after load reads 1 天 03 小时
            // 07 分钟 05 秒. Hours, minutes and seconds are padded to two digits, while days are not
            // padded and can exceed two digits.
            tssl_AppRunTime.Text = "程序已运行 " + ts.Days + " 天 " + ts.Hours.ToString("00") + " 小时 " + ts.Minutes.ToString("00") + " 分钟 " + ts.Seconds.ToString("00") + " 秒 ";
        }

        /// <summary>
        /// 单条线路开始按钮
        /// </summary>
        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            // 判断sender是否为按钮
            if (!(sender is Button)) return;

            // 获取按钮
            Button btn = (Button)sender;

            // 提取按钮级别
            int index = int.Parse(btn.Name.Substring(btn.Name.Length - 1));

            // 清除上次结果
            object tex_result_clear = this.FindName("tbx_Result_" + index.ToString());
            // The lane number comes from the last character of the button's name, which works only
            // while lane numbers are single digits. The clear happens before the target check, so
            // with auto-clear on, a blank target still empties the result box.
            if (this.cbx_AutoClear.IsChecked == true)
            {
                if (tex_result_clear != null)
                {
                    ((TextBox)tex_result_clear).Text = "";
                }
            }

            // 要Ping的目标
            object txt_tar = this.FindName("tbx_TargetAddress_" + index.ToString());
            if (txt_tar != null)
            {
                // SetPingConfig runs before the start so the lane picks up the current timeout,
                // delay, TTL and data. If those boxes hold bad numbers, it shows a message, and
                // the lane starts with its previous settings.
                string target = ((TextBox)txt_tar).Text;

                // A blank target returns here, without touching the lane's settings or starting
                // it.
                if (string.IsNullOrWhiteSpace(target)) return;

                // 设置PING参数
                this.SetPingConfig(index);

                // 开始执行Ping线程
                this.m_TraceRouteList[index].AsyncComplexPing(target);
            }
        }

        /// <summary>
        /// 单条线路结束按钮
        /// </summary>
        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            // 判断sender是否为按钮
            if (!(sender is Button)) return;

            // 获取按钮
            Button btn = (Button)sender;

            // 提取按钮级别
            int index = int.Parse(btn.Name.Substring(btn.Name.Length - 1));

            // 停止Ping线程
            this.m_TraceRouteList[index].EndAsyncComplexPing();
        }

        /// <summary>
        /// 线路Ping结果统计信息
        /// </summary>
        private void SetTargetResultInfo(int index)
        {
            // Builds up to two lines from the lane's PingInfoList: counts and loss first, then
            // round-trip times. When the list is empty, the statistics box is set to an empty
            // string.
            string strInfo = "";

            // Every entry counts as sent, but only entries with a reply whose status is Success
            // count as received. Worked example: 8 entries with 6 successes give 2 lost and 100 *
            // 2 / 8 = 25.000%.
            if (this.m_TraceRouteList[index].PingInfoList.Count > 0)
            {
                // 发送
                int iSendCount = this.m_TraceRouteList[index].PingInfoList.Count;

                // 接收
                int iReceiveCount = this.m_TraceRouteList[index].PingInfoList.Where(n => (n.Reply != null && n.Reply.Status == System.Net.NetworkInformation.IPStatus.Success)).Count();

                // 丢失
                int iLoseCount = iSendCount - iReceiveCount;

                // 丢失比例
                Double dPercent = ((Double)(100 * iLoseCount)) / ((Double)iSendCount);

                // 数据
                strInfo += "数据  发送=" + iSendCount.ToString() + ",  接收=" + iReceiveCount.ToString() + ",  丢失=" + iLoseCount.ToString() + "  [" + dPercent.ToString("0.000") + "%]" + Environment.NewLine;
            }

            // The timing figures use every entry that has a reply of any status, not only
            // successful ones. The guard keeps Min, Max and Average from running on an empty
            // sequence, where Min, Max and Average throw.
            if (this.m_TraceRouteList[index].PingInfoList.Where(n => (n.Reply != null)).Count() > 0)
            {
                // 最小时间
                Int64 iMinTime = this.m_TraceRouteList[index].PingInfoList.Where(n => (n.Reply != null)).Min(n => n.Reply.RoundtripTime);

                // 最大时间
                Int64 iMaxTime = this.m_TraceRouteList[index].PingInfoList.Where(n => (n.Reply != null)).Max(n => n.Reply.RoundtripTime);

                // 平均时间
                Double dAverage = this.m_TraceRouteList[index].PingInfoList.Where(n => (n.Reply != null)).Average(n => n.Reply.RoundtripTime);

                // 时间
                strInfo += "时间  最小=" + iMinTime.ToString() + "ms,  最大=" + iMaxTime.ToString() + "ms,  平均=" + dAverage.ToString("0.000") + "ms";
            }

            // 线路Ping结果统计信息
            object tex_result = this.FindName("tbx_TargetResultInfo_" + index.ToString());
            // The box text is replaced as a whole on each call, never appended to.
            if (tex_result != null)
            {
                ((TextBox)tex_result).Text = strInfo;
            }
        }

        /// <summary>
        /// 结果框文本修改时
        /// </summary>
        private void tbx_Result_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 判断sender是否为文本框
            if (!(sender is TextBox)) return;

            // 获取文本框
            TextBox tbx = (TextBox)sender;

            // 滚动到最后一行
            tbx.ScrollToEnd();
        }

        /// <summary>
        /// 单条线路清除按钮
        /// </summary>
        private void btn_Clear_Click(object sender, RoutedEventArgs e)
        {
            // 判断sender是否为按钮
            if (!(sender is Button)) return;

            // 获取按钮
            Button btn = (Button)sender;

            // 提取按钮级别
            int index = int.Parse(btn.Name.Substring(btn.Name.Length - 1));

            // 清除上次结果
            object tex_result_clear = this.FindName("tbx_Result_" + index.ToString());
            if (tex_result_clear != null)
            {
                ((TextBox)tex_result_clear).Text = "";
            }
        }

        /// <summary>
        /// 单条线路保存按钮
        /// </summary>
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // 判断sender是否为按钮
            if (!(sender is Button)) return;

            // 获取按钮
            Button btn = (Button)sender;

            // 提取按钮级别
            int index = int.Parse(btn.Name.Substring(btn.Name.Length - 1));


            // 获取相应的组件
            TextBox tbx_TargetAddress = null;
            TextBox tbx_TargetResultInfo = null;
            TextBox tbx_Result = null;

            object tbx_object = this.FindName("tbx_TargetAddress_" + index.ToString());
            if (tbx_object != null)
            {
                tbx_TargetAddress = (TextBox)tbx_object;
            }

            tbx_object = this.FindName("tbx_TargetResultInfo_" + index.ToString());
            if (tbx_object != null)
            {
                tbx_TargetResultInfo = (TextBox)tbx_object;
            }

            tbx_object = this.FindName("tbx_Result_" + index.ToString());
            if (tbx_object != null)
            {
                tbx_Result = (TextBox)tbx_object;
            }


            // The file name joins the lane's target text with a timestamp down to the second, in
            // the form Ping_<target>_yyyy_MM_dd_HH_mm_ss.txt. The content is the statistics line,
            // a blank line, then the full echo log.
            SaveDatas.Save("Ping_" + tbx_TargetAddress.Text + "_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".txt", tbx_TargetResultInfo.Text + Environment.NewLine + Environment.NewLine + tbx_Result.Text);
        }

        /// <summary>
        /// 全部线路开始按钮
        /// </summary>
        private void btn_StartAll_Click(object sender, RoutedEventArgs e)
        {
            // Lines are split on '\n' only. The '\r' of Windows line endings stays on each item
            // and is stripped further down.
            string[] address_list = this.tbx_TargetAddressList.Text.Split(new char[] { '\n' });

            // 同步模式方式 PING
            if (this.rb_PingMode_Synchronization.IsChecked == true)
            {
                // Synchronization mode: each non-blank line goes to the next lane, and every lane
                // is started from this loop. Worked example: lines a, blank, b, c, d, e fill lanes
                // 0 to 3 with a, b, c and d. The blank line uses no lane, and e is dropped.
                int index = 0;
                foreach (string item in address_list)
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;

                    // 只执行前 4 个
                    if (index >= m_TraceRouteCount) break;

                    // Strips a trailing '\r', so text pasted with Windows line endings gives a
                    // clean address.
                    string address = item.Replace("\r", "").Replace("\n", "");
                    object txt_tar = this.FindName("tbx_TargetAddress_" + index.ToString());
                    if (txt_tar != null)
                    {
                        ((TextBox)txt_tar).Text = address;
                    }


                    // 清除上次结果
                    object tex_result_clear = this.FindName("tbx_Result_" + index.ToString());
                    if (this.cbx_AutoClear.IsChecked == true)
                    {
                        if (tex_result_clear != null)
                        {
                            ((TextBox)tex_result_clear).Text = "";
                        }
                    }


                    // 设置PING参数
                    this.SetPingConfig(index);

                    // 开始执行Ping线程
                    this.m_TraceRouteList[index].AsyncComplexPing(address);

                    // index advances only for lines that were used, so blank lines leave no gaps
                    // between lanes.
                    index++;
                }

                // Returning here keeps the sequence branch below from also running in
                // synchronization mode.
                return;
            }

            // 顺序 PING
            if (this.m_ThreadRunningFlag == true) return;
            // The flag is set on the UI thread before the worker exists, so a second click made in
            // the meantime is turned away by the check above.
            this.m_ThreadRunningFlag = true;

            // Sequence mode: a worker thread walks the address list and runs one address at a
            // time, waiting for each to finish before starting the next.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // A background thread does not keep the process alive after the window closes,
                // even if it is still waiting on a lane.
                Thread.CurrentThread.IsBackground = true;

                // 清除上次结果
                int count = 0;

                // index is never advanced in this loop, so every address reuses lane 0, its
                // settings and its controls.
                int index = 0;
                foreach (string item in address_list)
                {
                    // Checked once per address. A stop request takes effect after the current lane
                    // finishes, and a worker that a newer run has replaced stops too.
                    if (m_ThreadRunningFlag == false || m_SequenceThread != Thread.CurrentThread) break;

                    // 过滤空白列
                    if (string.IsNullOrWhiteSpace(item)) continue;

                    // 过滤换行回车
                    string address = item.Replace("\r", "").Replace("\n", "");

                    // 跨线程操作
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Invoke blocks the worker until the control writes and SetPingConfig have
                        // finished, so the lane has the current settings before AsyncComplexPing
                        // is called below.
                        object txt_tar = this.FindName("tbx_TargetAddress_" + index.ToString());
                        if (txt_tar != null)
                        {
                            ((TextBox)txt_tar).Text = address;
                        }


                        // 清除上次结果
                        object tex_result_clear = this.FindName("tbx_Result_" + index.ToString());
                        if (this.cbx_AutoClear.IsChecked == true)
                        {
                            // count makes the auto-clear happen only once per run, before the
                            // first address, so lane 0's log collects the output of every address
                            // in the list.
                            if (count <= 0)
                            {
                                if (tex_result_clear != null)
                                {
                                    ((TextBox)tex_result_clear).Text = "";
                                }
                                count++;
                            }
                        }

                        // 设置PING参数
                        this.SetPingConfig(index);
                    }));

                    // 开始执行Ping线程
                    this.m_TraceRouteList[index].AsyncComplexPing(address);

                    // 等待 Ping 实例线程执行完成
                    while (this.m_TraceRouteList[index].PingFlag == true)
                    {
                        // The worker moves to the next address only once the lane's PingFlag turns
                        // false. Between checks it sleeps for one PingDelay. Both the echo
                        // handler's count limit and the stop buttons call EndAsyncComplexPing.
                        Thread.Sleep(this.m_TraceRouteList[index].PingDelay);
                    }
                }

                // Cleared when the list is exhausted or a stop is requested, which allows a new
                // run. A replaced worker leaves the newer run's flag alone.
                if (m_SequenceThread == Thread.CurrentThread) m_ThreadRunningFlag = false;
            }));

            // The field is set before Start, so the worker's first identity check finds itself and
            // does not stop at once.
            m_SequenceThread = thread;
            thread.Start();
        }

        /// <summary>
        /// 停止全部线路按钮
        /// </summary>
        private void btn_StopAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the flag makes the sequence worker stop before its next address, and allows
            // a new sequence run. Every lane is then ended, including lane 0 if the worker is
            // waiting on it.
            this.m_ThreadRunningFlag = false;

            for (int index = 0; index < m_TraceRouteCount; index++)
            {
                // 停止Ping线程
                this.m_TraceRouteList[index].EndAsyncComplexPing();
            }
        }

        /// <summary>
        /// 设置 Ping 参数
        /// </summary>
        private void SetPingConfig(int index)
        {
            if (index > this.m_TraceRouteList.Count) return;

            // All four values are read inside one try, so a bad number makes the method return
            // before any of them reaches the lane. The lane then keeps its earlier values.
            int pingTimeout = 0;                // Ping 的超时时间
            int pingDelay = 0;                  // 俩次 Ping 之间的延迟
            int maxTtl = 0;                     // 最大 TTL
            string pingData = "";               // 发送的数据

            // 数据格式检测
            try
            {
                pingTimeout = int.Parse(this.tbx_PingTimeout.Text);
                pingDelay = int.Parse(this.tbx_PingDelay.Text);
                maxTtl = int.Parse(this.tbx_PingMaxTtl.Text);
                pingData = this.tbx_PingData.Text;
            }
            catch
            {
                // The message appears once for each lane being configured. For example, Start All
                // in synchronization mode with four addresses and a bad timeout box shows it four
                // times.
                MessageBox.Show("输入的数据有误", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // 设置当前第几条线路
            this.m_TraceRouteList[index].PingTimeout = pingTimeout;
            this.m_TraceRouteList[index].PingDelay = pingDelay;
            this.m_TraceRouteList[index].MaxTtl = maxTtl;
            this.m_TraceRouteList[index].PingData = pingData;
        }

        /// <summary>
        /// PING 模式选择变化
        /// </summary>
        private void rb_PingMode_Synchronization_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// PING 模式选择变化
        /// </summary>
        private void rb_PingMode_Sequence_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing sequence mode turns unlimited ping off. The sequence worker waits for each
            // lane to stop, and with unlimited ping the first address would run until a stop
            // button is pressed.
            this.cbx_PingNoLimited.IsChecked = false;
        }

        /// <summary>
        /// PING 无限 ping
        /// </summary>
        private void cbx_PingNoLimited_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks guard against the Checked event firing while InitializeComponent is
            // still applying XAML values, before these fields are assigned.
            if (this.lb_PingCount != null) this.lb_PingCount.IsEnabled = false;
            if (this.tbx_PingCount != null) this.tbx_PingCount.IsEnabled = false;
        }

        /// <summary>
        /// PING 无限 ping
        /// </summary>
        private void cbx_PingNoLimited_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.lb_PingCount != null) this.lb_PingCount.IsEnabled = true;
            if (this.tbx_PingCount != null) this.tbx_PingCount.IsEnabled = true;
        }

        /// <summary>
        /// 一次性设置 Ping 的地址
        /// </summary>
        private void tbx_TargetAddressList_TextChanged(object sender, TextChangedEventArgs e)
        {
            // MainWindow 加载的时候也会触发 TextChange 事件, 但此时各线路地址尚未初始化, 直接退出.
            if (this.tbx_TargetAddress_0 == null) return;
            if (this.tbx_TargetAddress_1 == null) return;
            if (this.tbx_TargetAddress_2 == null) return;
            if (this.tbx_TargetAddress_3 == null) return;


            // 首先清空四个线路
            this.tbx_TargetAddress_0.Text = "";
            // All four lanes are blanked before they are refilled, so lanes past the list's
            // non-blank lines end up empty. Worked example: two non-blank lines fill lanes 0 and 1
            // and leave lanes 2 and 3 blank.
            this.tbx_TargetAddress_1.Text = "";
            this.tbx_TargetAddress_2.Text = "";
            this.tbx_TargetAddress_3.Text = "";

            // 解析 tbx_TargetAddressList 里面的内容
            string[] address_list = this.tbx_TargetAddressList.Text.Split(new char[] { '\n' });

            // Same rules as Start All: blank lines are skipped, '\r' is stripped, and only the
            // first four addresses are placed.
            int index = 0;
            foreach (string item in address_list)
            {
                if (string.IsNullOrWhiteSpace(item))
                    continue;

                // 只设置前 4 个
                if (index >= m_TraceRouteCount)
                    break;

                string address = item.Replace("\r", "").Replace("\n", "");
                object txt_tar = this.FindName("tbx_TargetAddress_" + index.ToString());
                if (txt_tar != null)
                {
                    ((TextBox)txt_tar).Text = address;
                }
                index++;
            }
        }

        /// <summary>
        /// 全部网络参数按钮
        /// </summary>
        private void btn_AllNetworkInformation_Click(object sender, RoutedEventArgs e)
        {
            // Owner ties the new window to this one: it stays above this window and closes with
            // it. Show returns at once, so several such windows can be open together.
            NetworkInfoWindow window = new NetworkInfoWindow();
            window.Owner = this;
            window.Show();
        }

        /// <summary>
        /// Tracert 按钮
        /// </summary>
        private void btn_Tracert_Click(object sender, RoutedEventArgs e)
        {
            // Opened the same way as the network-information window: owned by this window and not
            // modal.
            TracertWindow window = new TracertWindow();
            window.Owner = this;
            window.Show();
        }

        /// <summary>
        /// 设置本机网络信息
        /// </summary>
        private void SetLocalNetworkInfo()
        {
            // An exception from either lookup is shown in a message box. Any fields set before the
            // failure keep their new values.
            try
            {
                // 默认获取的是 IPv4 的信息
                LocalNetworkInfo info = NetCore.GetDefaultLocalNetworkInfos();
                // A null result fills the three local fields with a failure text, and the
                // public-address lookup below still runs.
                if (info == null)
                {
                    this.tbx_LocalAddress.Text = "参数获取失败";
                    this.tbx_SubnetMask.Text = "参数获取失败";
                    this.tbx_Gateway.Text = "参数获取失败";
                }
                else
                {
                    this.tbx_LocalAddress.Text = info.IPAddress;
                    this.tbx_SubnetMask.Text = info.IPSubnet;
                    this.tbx_Gateway.Text = info.DefaultIPGateway;
                }
                this.tbx_WebAddress.Text = NetCore.GetWebIPAddress();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Cmd 按钮
        /// </summary>
        private void btn_Cmd_Click(object sender, RoutedEventArgs e)
        {
            // Opens a command prompt. The returned Process is not kept.
            Process.Start("cmd.exe");
        }

        /// <summary>
        /// 保存应用程序配置
        /// </summary>
        private void AppSettingsSave()
        {
            // Collects the basic settings, each lane's texts and the window placement into one
            // AppSettings object, then writes it as JSON to the settings path.
            AppSettings appSettings = new AppSettings();

            // 基本配置
            appSettings.TargetAddressList = this.tbx_TargetAddressList.Text;
            appSettings.PingTimeout = this.tbx_PingTimeout.Text;
            appSettings.PingDelay = this.tbx_PingDelay.Text;
            appSettings.PingTtl = this.tbx_PingMaxTtl.Text;
            appSettings.PingData = this.tbx_PingData.Text;
            appSettings.PingCount = this.tbx_PingCount.Text;

            // If neither radio button is checked, Mode keeps whatever value a new AppSettings
            // starts with.
            if (this.rb_PingMode_Sequence.IsChecked == true)
            {
                appSettings.Mode = "PingMode_Sequence";
            }
            if (this.rb_PingMode_Synchronization.IsChecked == true)
            {
                appSettings.Mode = "PingMode_Synchronization";
            }

            // PingLimited stores the state of the unlimited-ping checkbox exactly as it is, and
            // AppSettingsRead puts it straight back there.
            appSettings.PingLimited = this.cbx_PingNoLimited.IsChecked == true;
            appSettings.AutoClearLastResult = this.cbx_AutoClear.IsChecked == true;
            appSettings.Topmost = this.cbx_TopMost.IsChecked == true;

            // 线路数据备份
            for (int i = 0; i < m_TraceRouteCount; i++)
            {
                // One ResultData is added per lane, in lane order. AppSettingsRead restores the
                // entries by position, so their order is what links each entry to its lane. A
                // missing control is stored as an empty string.
                string tbx_TargetAddress = string.Empty;
                string tbx_TargetIP = string.Empty;
                string tbx_TargetResultInfo = string.Empty;
                string tbx_Result = string.Empty;

                TextBox txt = null;
                object txt_object = this.FindName("tbx_TargetAddress_" + i.ToString());
                if (txt_object != null)
                {
                    txt = (TextBox)txt_object;
                    tbx_TargetAddress = txt.Text;
                }
                txt_object = this.FindName("tbx_TargetIP_" + i.ToString());
                if (txt_object != null)
                {
                    txt = (TextBox)txt_object;
                    tbx_TargetIP = txt.Text;
                }
                txt_object = this.FindName("tbx_TargetResultInfo_" + i.ToString());
                if (txt_object != null)
                {
                    txt = (TextBox)txt_object;
                    tbx_TargetResultInfo = txt.Text;
                }
                txt_object = this.FindName("tbx_Result_" + i.ToString());
                if (txt_object != null)
                {
                    txt = (TextBox)txt_object;
                    tbx_Result = txt.Text;
                }

                ResultData data = new ResultData();
                data.TargetAddress = tbx_TargetAddress;
                data.IpAddress = tbx_TargetIP;
                data.Info = tbx_TargetResultInfo;
                data.Result = tbx_Result;
                appSettings.ResultDataList.Add(data);
            }

            // 窗口位置配置
            appSettings.WindowPosition.Top = this.window.Top;
            // WindowState is stored next to the bounds so that AppSettingsRead can reapply it
            // after restoring the size and position.
            appSettings.WindowPosition.Left = this.window.Left;
            appSettings.WindowPosition.Height = this.window.Height;
            appSettings.WindowPosition.Width = this.window.Width;
            appSettings.WindowPosition.WindowState = this.WindowState;


            // 写入程序配置到文件
            string strJson = MelvoDor.Json.JsonHelper.ToJson(appSettings);
            string strFile = AppPath.GetPathSettings();
            // Deleting the file first and then appending leaves it holding only the new JSON.
            if (System.IO.File.Exists(strFile))
            {
                System.IO.File.Delete(strFile);
            }
            System.IO.File.AppendAllText(strFile, strJson);
        }

        /// <summary>
        /// 读取应用程序配置
        /// </summary>
        private void AppSettingsRead()
        {
            // Runs from the constructor. With no settings file, the window is centered, negative
            // positions become 0, and the XAML size is capped at the work-area height and the
            // primary-screen width.
            string strFile = AppPath.GetPathSettings();
            if(File.Exists(strFile) == false)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window.Top = (window.Top < 0) ? 0 : window.Top;
                window.Left = (window.Left < 0) ? 0 : window.Left;
                window.Height = (window.Height <= System.Windows.SystemParameters.WorkArea.Height) ? window.Height : System.Windows.SystemParameters.WorkArea.Height;
                window.Width = (window.Width <= System.Windows.SystemParameters.PrimaryScreenWidth) ? window.Width : System.Windows.SystemParameters.PrimaryScreenWidth;
                return;
            }

            string strJson = File.ReadAllText(strFile);

            // An exception while parsing or applying the settings is swallowed. The controls keep
            // whatever had been filled in up to that point, and a null result leaves the XAML
            // defaults untouched.
            try
            {
                AppSettings appSettings = MelvoDor.Json.JsonHelper.FromJson<AppSettings>(strJson);
                if (appSettings == null) return;

                // 基本配置
                this.tbx_TargetAddressList.Text = appSettings.TargetAddressList;
                // Setting the address list just above raises its TextChanged handler, which
                // rewrites the lane addresses. The saved lane addresses restored further down then
                // replace those values.
                this.tbx_PingTimeout.Text = appSettings.PingTimeout;
                this.tbx_PingDelay.Text = appSettings.PingDelay;
                this.tbx_PingMaxTtl.Text = appSettings.PingTtl;
                this.tbx_PingData.Text = appSettings.PingData;
                this.tbx_PingCount.Text = appSettings.PingCount;

                // Mode is restored before the unlimited checkbox because checking sequence mode
                // clears that checkbox. The saved value assigned afterwards therefore takes
                // effect.
                if (appSettings.Mode == "PingMode_Sequence")
                {
                    this.rb_PingMode_Sequence.IsChecked = true;
                }
                if (appSettings.Mode == "PingMode_Synchronization")
                {
                    this.rb_PingMode_Synchronization.IsChecked = true;
                }

                this.cbx_PingNoLimited.IsChecked = appSettings.PingLimited;
                this.cbx_AutoClear.IsChecked = appSettings.AutoClearLastResult;
                this.cbx_TopMost.IsChecked = appSettings.Topmost;

                // 线路数据恢复
                int i = 0;
                // Entries are matched to lanes by position. An entry beyond lane 3 finds no
                // controls and changes nothing.
                foreach (ResultData item in appSettings.ResultDataList)
                {
                    TextBox txt = null;
                    object txt_object = this.FindName("tbx_TargetAddress_" + i.ToString());
                    if (txt_object != null)
                    {
                        txt = (TextBox)txt_object;
                        txt.Text = item.TargetAddress;
                    }
                    txt_object = this.FindName("tbx_TargetIP_" + i.ToString());
                    if (txt_object != null)
                    {
                        txt = (TextBox)txt_object;
                        txt.Text = item.IpAddress;
                    }
                    txt_object = this.FindName("tbx_TargetResultInfo_" + i.ToString());
                    if (txt_object != null)
                    {
                        txt = (TextBox)txt_object;
                        txt.Text = item.Info;
                    }
                    txt_object = this.FindName("tbx_Result_" + i.ToString());
                    if (txt_object != null)
                    {
                        txt = (TextBox)txt_object;
                        txt.Text = item.Result;
                    }
                    i++;
                }

                // 窗口位置配置
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                // Manual startup placement lets the saved Top and Left take effect. Negative
                // values become 0, and the size is capped as in the no-file case. Worked example:
                // a saved height above the work-area height is cut to that height.
                window.Top = (appSettings.WindowPosition.Top < 0) ? 0 : appSettings.WindowPosition.Top;
                window.Left = (appSettings.WindowPosition.Left < 0) ? 0 : appSettings.WindowPosition.Left;
                window.Height = (appSettings.WindowPosition.Height <= System.Windows.SystemParameters.WorkArea.Height) ? appSettings.WindowPosition.Height : System.Windows.SystemParameters.WorkArea.Height;
                window.Width = (appSettings.WindowPosition.Width <= System.Windows.SystemParameters.PrimaryScreenWidth) ? appSettings.WindowPosition.Width : System.Windows.SystemParameters.PrimaryScreenWidth;
                // WindowState is applied last, after the bounds, so a window saved as maximized
                // opens maximized.
                this.WindowState = appSettings.WindowPosition.WindowState;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置窗体总显示在前面
        /// </summary>
        private void cbx_TopMost_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        /// <summary>
        /// 设置窗体取消总显示在前面
        /// </summary>
        private void cbx_TopMost_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        /// <summary>
        /// 窗体关闭时
        /// </summary>
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 保存应用程序配置
            AppSettingsSave();
            // Closing is never cancelled. The settings are saved every time the window is about to
            // close.
            return;
        }

        /// <summary>
        /// Ping 延迟失去焦点时自动校正数值
        /// </summary>
        private void tbx_PingDelay_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Worked example: 500 becomes 1000 with a warning, and 1500 is kept. Text that is
                // not an integer, or is too large for an int, also becomes 1000.
                if (int.Parse(this.tbx_PingDelay.Text) < 1000)
                {
                    this.tbx_PingDelay.Text = "1000";
                    MessageBox.Show("俩次 PING 之间延迟不能小于1000毫秒.");
                }
            }
            catch
            {
                this.tbx_PingDelay.Text = "1000";
                MessageBox.Show("请输入一个大于1000的正整数. 单位为 毫秒.");
                return;
            }
        }

        /// <summary>
        /// 恢复默认设置
        /// </summary>
        private void btn_Default_Click(object sender, RoutedEventArgs e)
        {
            // 基本配置
            this.tbx_TargetAddressList.Text = "127.0.0.1";
            // Setting the address list just above raises its TextChanged handler, which puts the
            // address into lane 0. The lane loop below then blanks every lane address again.
            this.tbx_PingTimeout.Text = "2000";
            this.tbx_PingDelay.Text = "1000";
            this.tbx_PingMaxTtl.Text = "32";
            this.tbx_PingData.Text = "00000000000000000000000000000000";
            this.tbx_PingCount.Text = "4";
            // Sequence is unchecked before synchronization is checked, and unlimited ping is set
            // after both. The final state is therefore synchronization mode with unlimited ping
            // on.
            this.rb_PingMode_Sequence.IsChecked = false;
            this.rb_PingMode_Synchronization.IsChecked = true;
            this.cbx_PingNoLimited.IsChecked = true;
            this.cbx_AutoClear.IsChecked = true;
            this.cbx_TopMost.IsChecked = false;

            // 线路数据恢复
            {
                // Empties all four text boxes of every lane. Each TraceRoute and its PingInfoList
                // are left as they are, so the statistics line reappears with the old totals at
                // that lane's next echo or message.
                int i = 0;
                for (i = 0; i < m_TraceRouteCount; i++)
                {
                    object txt_object = this.FindName("tbx_TargetAddress_" + i.ToString());
                    if (txt_object != null)
                    {
                        ((TextBox)txt_object).Text = "";
                    }
                    txt_object = this.FindName("tbx_TargetIP_" + i.ToString());
                    if (txt_object != null)
                    {
                        ((TextBox)txt_object).Text = "";
                    }
                    txt_object = this.FindName("tbx_TargetResultInfo_" + i.ToString());
                    if (txt_object != null)
                    {
                        ((TextBox)txt_object).Text = "";
                    }
                    txt_object = this.FindName("tbx_Result_" + i.ToString());
                    if (txt_object != null)
                    {
                        ((TextBox)txt_object).Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// 更新日志滚动事件
        /// </summary>
        private void tbx_UpdateLog_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
        }

        /// <summary>
        /// 在线检测PING按钮
        /// </summary>
        private void btn_OnlineTestPing_Click(object sender, RoutedEventArgs e)
        {
            // Opened like the other tool windows: owned by this window and shown without blocking
            // it.
            OnlineTestPingWindow window = new OnlineTestPingWindow();
            window.Owner = this;
            window.Show();
        }
    }
}
