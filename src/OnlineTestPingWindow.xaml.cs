/*
 * Scans a range of addresses that share one prefix by pinging each address once, and shows the
 * outcomes in a filterable list and in a grid of coloured tiles. OnlineTestPing checks the input
 * and starts AsyncOnlineTestPingThread on a pool thread. That worker rebuilds the shared row list,
 * draws one tile per row, then hands each address to a free member of a fixed pool of TraceRoute
 * objects. Each member's OnEcho handler finds its row by the index the worker last gave it, then
 * updates the row, the tile colour and the counts on the UI thread. Window_Loaded must run before
 * a scan, because it creates the pool and the worker delegate.
 */
namespace MelvoDor.NetworkAssistant
{
    using System.Net.NetworkInformation;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using MelvoDor.NetworkAssistant.NetHelper;
    using MelvoDor.NetworkAssistant.DataUI;
    /// <summary>
    /// OnlineTestPingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OnlineTestPingWindow : Window
    {
        /// <summary>
        /// Size of the ping pool, and so the most addresses pinged at once; btn_Stop_Click ends
        /// exactly this many members.
        /// </summary>
        const int m_TraceRouteCount = 20;
        /// <summary>
        /// Filled once in Window_Loaded; the worker reuses any member whose PingFlag is false, so
        /// members are never added or removed during a scan.
        /// </summary>
        List<TraceRoute> m_TraceRouteList = new List<TraceRoute>();

        /// <summary>
        /// Rows shared by the worker thread, which rebuilds them, and the UI thread, which reads
        /// and updates them from echo handlers and filters.
        /// </summary>
        List<OnlineTestPingResult> m_OnlineTestPingResultList = new List<OnlineTestPingResult>();
        AutoResetEvent m_AutoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signature of the worker, so it can be started with BeginInvoke and finished with
        /// EndInvoke in the completion callback.
        /// </summary>
        delegate void OnlineTestPingThreadDelegate();
        OnlineTestPingThreadDelegate m_OnlineTestPingThreadDelegate;
        /// <summary>
        /// Set true when a scan starts and cleared by Stop, by closing and by the completion
        /// callback; the worker stops handing out addresses once it is false, and the echo handler
        /// announces completion only while it is false.
        /// </summary>
        bool m_AsyncOnlineTestPingThread_Running;
        #region Ping

        public OnlineTestPingWindow()
        {

            this.InitializeComponent();


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "在线IP测试";

            btn_Start.IsEnabled = true;
            btn_Stop.IsEnabled = false;

            // Columns are set up before the list is bound, so the first binding already uses them.
            SetControlView();
            Lv_Data.ItemsSource = m_OnlineTestPingResultList;
            // The list field starts empty, so on the first load this reset has nothing to touch.
            foreach (OnlineTestPingResult result in m_OnlineTestPingResultList)
            {
                result.PingStatus = OnlineTestPingResult_PingStatus.None;
            }
            SetDataToUI();

            // Legend tiles, each with the background the echo handler picks for that case: round
            // trips up to 5, 50, 100 and 500 ms, above 500 ms, timed out, and any other status.
            lb_exp_t5.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_t5.Background = new SolidColorBrush(Colors.LimeGreen);
            lb_exp_t5.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_t5.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_t50.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_t50.Background = new SolidColorBrush(Colors.Green);
            lb_exp_t50.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_t50.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_t100.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_t100.Background = new SolidColorBrush(Colors.DarkCyan);
            lb_exp_t100.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_t100.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_t500.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_t500.Background = new SolidColorBrush(Colors.MediumAquamarine);
            lb_exp_t500.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_t500.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_t500p.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_t500p.Background = new SolidColorBrush(Colors.DarkGoldenrod);
            lb_exp_t500p.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_t500p.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_timeout.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_timeout.Background = new SolidColorBrush(Colors.Red);
            lb_exp_timeout.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_timeout.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };

            lb_exp_other.Foreground = new SolidColorBrush(Colors.AliceBlue);
            lb_exp_other.Background = new SolidColorBrush(Colors.HotPink);
            lb_exp_other.BorderBrush = new SolidColorBrush(Colors.Blue);
            lb_exp_other.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };


            // The worker delegate exists only after this line, so OnlineTestPing must not run
            // before the window has loaded.
            m_OnlineTestPingThreadDelegate = new OnlineTestPingThreadDelegate(AsyncOnlineTestPingThread);




            // Each member's handlers are attached once here and stay for the window's life, and
            // the same members are reused across scans.
            for (int i = 0; i < m_TraceRouteCount; i++)
            {
                TraceRoute traceRoute = new TraceRoute();
                traceRoute.TraceRouteIndex = i;
                // Runs for each reply; all of its work goes through Dispatcher.Invoke because it
                // touches controls and the shared row list.
                traceRoute.OnEcho += (reply, echo) =>
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        // The worker sets TraceRouteIndex to the row's Index before each ping, so
                        // the row is found by that value, not by the member's place in the pool;
                        // for example, a member last given Index 17 updates row 17.
                        OnlineTestPingResult d = m_OnlineTestPingResultList.Find(n => n.Index == traceRoute.TraceRouteIndex);
                        if (d == null)
                        {
                            MessageBox.Show("未在IP列表中找到指定序号的项.");
                            return;
                        }

                        d.Note = echo;

                        // With the default PingCount of 1, the first reply ends this member's
                        // ping.
                        if (traceRoute.PingInfoList.Count >= d.PingSettings.PingCount)
                        {
                            traceRoute.EndAsyncComplexPing();
                        }

                        Grid grid_SimpleView = this.FindName("grid_SimpleView") as Grid;

                        // With a null reply only the note changes; the row is not marked Done, so
                        // the completion message below keeps waiting for it.
                        if (reply != null)
                        {
                            switch (reply.Status)
                            {
                                case IPStatus.Success:
                                    d.PingStatus = OnlineTestPingResult_PingStatus.Done;
                                    d.Result = OnlineTestPingResult_Result.PingPass;
                                    // With one ping per row, TTL and time come straight from this
                                    // single reply.
                                    d.TTL = reply.Options.Ttl;
                                    d.AvgTime = reply.RoundtripTime;

                                    // Tiles are named by the row Index padded to three digits, as
                                    // the worker builds them; for example, Index 7 maps to
                                    // grid_SimpleView_Label_007.
                                    object grid_SimpleView_Label = grid_SimpleView.FindName("grid_SimpleView_Label_" + traceRoute.TraceRouteIndex.ToString("000"));
                                    if (grid_SimpleView_Label is Label)
                                    {
                                        Label g = (Label)grid_SimpleView_Label;
                                        g.ToolTip = echo;

                                        // Each band's bound is inclusive; for example, a 37 ms
                                        // reply fails the first test and passes the second, so the
                                        // tile turns Green, matching lb_exp_t50.
                                        if (reply.RoundtripTime <= 5)
                                        {
                                            g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                            g.Background = new SolidColorBrush(Colors.LimeGreen);
                                        }
                                        else if (reply.RoundtripTime <= 50)
                                        {
                                            g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                            g.Background = new SolidColorBrush(Colors.Green);
                                        }
                                        else if (reply.RoundtripTime <= 100)
                                        {
                                            g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                            g.Background = new SolidColorBrush(Colors.DarkCyan);
                                        }
                                        else if (reply.RoundtripTime <= 500)
                                        {
                                            g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                            g.Background = new SolidColorBrush(Colors.MediumAquamarine);
                                        }
                                        else
                                        {
                                            g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                            g.Background = new SolidColorBrush(Colors.DarkGoldenrod);
                                        }
                                    }
                                    break;
                                case IPStatus.TimedOut:
                                    d.PingStatus = OnlineTestPingResult_PingStatus.Done;
                                    d.Result = OnlineTestPingResult_Result.Timeout;
                                    object grid_SimpleView_Label_x = this.FindName("grid_SimpleView_Label_" + traceRoute.TraceRouteIndex.ToString("000"));
                                    if (grid_SimpleView_Label_x is Label)
                                    {
                                        Label g = (Label)grid_SimpleView_Label_x;
                                        g.ToolTip = echo;
                                        g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                        g.Background = new SolidColorBrush(Colors.Red);
                                    }
                                    break;
                                default:
                                    d.PingStatus = OnlineTestPingResult_PingStatus.Done;
                                    d.Result = OnlineTestPingResult_Result.Other;
                                    string labelName = "grid_SimpleView_Label_" + traceRoute.TraceRouteIndex.ToString("000");
                                    object grid_SimpleView_Label_y = grid_SimpleView.FindName(labelName);
                                    if (grid_SimpleView_Label_y is Label)
                                    {
                                        Label g = (Label)grid_SimpleView_Label_y;
                                        g.ToolTip = echo;
                                        g.Foreground = new SolidColorBrush(Colors.AliceBlue);
                                        g.Background = new SolidColorBrush(Colors.HotPink);
                                    }
                                    break;
                            }
                        }

                        // SetDataToUI then rebinds the list to a fresh filtered copy, so the
                        // counts and filters reflect this reply.
                        CollectionViewSource.GetDefaultView(Lv_Data.ItemsSource).Refresh();
                        SetDataToUI();

                        // The message needs both the worker to have finished handing out addresses
                        // and every row to be Done; after Stop, any row that got no reply is not
                        // marked Done here, so no message is shown.
                        if (m_AsyncOnlineTestPingThread_Running == false)
                        {
                            if (m_OnlineTestPingResultList.FindAll(n => n.PingStatus != OnlineTestPingResult_PingStatus.Done).Count <= 0)
                            {
                                MessageBox.Show(this, "测试已完成.", "", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }));
                };

                traceRoute.OnMessage += (msg) =>
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                    }));
                };
                traceRoute.OnException += (ex) =>
                {
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                    }));
                };

                m_TraceRouteList.Add(traceRoute);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops the worker from handing out further addresses; pings already in flight are not
            // ended here.
            m_AsyncOnlineTestPingThread_Running = false;
        }

        /// <summary>
        /// 为控件设置视图列
        /// </summary>
        private void SetControlView()
        {
            // Each entry binds a list column to a property of OnlineTestPingResult by name; the
            // Result column shows its value through a converter, and the style selector passed
            // below styles each row by its result.
            List<ControlViewColumnInformationAttribute> controlViewColumnList = new List<ControlViewColumnInformationAttribute>();
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "序号", UiDataBindingName = "Index", UiColumnWidth = 60 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "IP地址", UiDataBindingName = "IPAddress", UiColumnWidth = 120 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "平均时间", UiDataBindingName = "AvgTime", UiColumnWidth = 64 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "TTL", UiDataBindingName = "TTL", UiColumnWidth = 64 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "测试结果", UiDataBindingName = "Result", UiColumnWidth = 64, UiValueConverterType = typeof(ListViewValueConverter_OnlineTestPingResult) });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "备注", UiDataBindingName = "Note", UiColumnWidth = 360 });




            ControlViewHelper.SetListviewView(this.Lv_Data, controlViewColumnList, new ListViewItemStyleSelector_OnlineTestPingResult_Result());
        }
        #endregion


        private void SetDataToUI()
        {
            // The worker rebuilds the list under the same lock at the start of a run.
            lock (m_OnlineTestPingResultList)
            {
                // Counts are taken over all rows, not over the filtered view.
                cb_All.Content = "全部 [" + m_OnlineTestPingResultList.Count.ToString() + "]";
                cb_Online.Content = "在线 [" + m_OnlineTestPingResultList.FindAll(n => n.Result == OnlineTestPingResult_Result.PingPass).Count.ToString() + "]";
                cb_TimeOut.Content = "超时 [" + m_OnlineTestPingResultList.FindAll(n => n.Result == OnlineTestPingResult_Result.Timeout).Count.ToString() + "]";

                if (Lv_Data == null)
                    return;

                // Clearing ItemsSource and then assigning the new list built by FindAll forces the
                // list to rebind.
                Lv_Data.ItemsSource = null;
                // With All ticked every row is shown. Otherwise only rows that match a ticked box
                // are shown: Online means PingPass and Timeout means Timeout. With no box ticked,
                // the list is empty.
                Lv_Data.ItemsSource = m_OnlineTestPingResultList.FindAll(n => cb_All.IsChecked == true || (cb_Online.IsChecked == true && n.Result == OnlineTestPingResult_Result.PingPass) || (cb_TimeOut.IsChecked == true && n.Result == OnlineTestPingResult_Result.Timeout));
            }
        }


        #region AsyncOnlineTestPing
        /// <summary>
        /// Set from the inputs on the UI thread by OnlineTestPing and read by the worker thread
        /// when it builds the rows.
        /// </summary>
        string net_prefix;
        int net_from;
        int net_to;
        public void OnlineTestPing()
        {
            try
            {
                // A missing trailing dot is added, so prefix 10.0.0 and prefix 10.0.0. both give
                // addresses such as 10.0.0.5.
                net_prefix = tb_NetPrefix.Text;
                if (!net_prefix.EndsWith("."))
                    net_prefix += ".";

                // int.Parse throws on empty or non-numeric text, and the catch turns that into the
                // input error message.
                net_from = int.Parse(tb_NetFrom.Text);
                net_to = int.Parse(tb_NetTo.Text);
            }
            catch
            {
                MessageBox.Show("输入的数据有误. \n输入网段格式 x.x.x. \n范围请输入0-255之间的数字. \n并且起始IP要比终止IP小.");
                return;
            }

            // Both ends must lie in 0 to 255, and from may equal to; for example, 20 to 20 scans
            // one address.
            if (net_from < 0 || net_from > 255 || net_to < 0 || net_to > 255 || net_from > net_to)
            {
                MessageBox.Show("输入的数据有误. \n输入网段格式 x.x.x. \n范围请输入0-255之间的数字. \n并且起始IP要比终止IP小.");
                return;
            }

            // The flag is raised and Start is disabled before the worker runs, so a second scan
            // cannot start while one is active.
            m_AsyncOnlineTestPingThread_Running = true;
            btn_Start.IsEnabled = false;
            btn_Stop.IsEnabled = true;
            // Runs AsyncOnlineTestPingThread on a pool thread; EndAsyncOnlineTestPingThread is
            // called when it returns or throws.
            m_OnlineTestPingThreadDelegate.BeginInvoke(new AsyncCallback(EndAsyncOnlineTestPingThread), null);
        }
        public void AsyncOnlineTestPingThread()
        {
            Thread.CurrentThread.IsBackground = true;
            // Local copy of the prefix field that OnlineTestPing set.
            string net_prefix = this.net_prefix;

            // The list is rebuilt from net_from to net_to inclusive. The range check in
            // OnlineTestPing guarantees at least one entry, for example 1..254 gives 254 rows. The
            // lock keeps SetDataToUI on the UI thread from reading it half rebuilt.
            lock (m_OnlineTestPingResultList)
            {
                m_OnlineTestPingResultList.Clear();
                for (int i = net_from; i <= net_to; i++)
                {
                    m_OnlineTestPingResultList.Add(new OnlineTestPingResult()
                    {
                        Index = i,
                        Token = Guid.NewGuid(),

                        IPAddress = net_prefix + i.ToString(),
                        PingSettings = new PingSettings()
                        {
                            PingCount = 1,
                            PingDelay = 1000,
                            PingTimeout = 2000,
                            PingMaxTtl = 64,
                            PingData = "00000000000000000000000000000000"
                        }
                    });
                }
            }

            // Invoke waits until the tiles exist, so the echo handlers for the pings started below
            // can find them.
            this.Dispatcher.Invoke((Action)(() =>
            {
                CollectionViewSource.GetDefaultView(Lv_Data.ItemsSource).Refresh();
                SetDataToUI();

                Grid grid_SimpleView = this.FindName("grid_SimpleView") as Grid;
                if (grid_SimpleView != null)
                {
                    grid_SimpleView.Children.Clear();
                    int k = 0;
                    // Up to 16 rows of 16 tiles, 256 in all, which covers the widest range 0 to
                    // 255; k walks the rows in order, and both loops stop once every row has a
                    // tile.
                    for (int i = 0; i < 16; i++)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            string strIndex = m_OnlineTestPingResultList[k].Index.ToString("000");
                            Label l = new Label();
                            l.Name = "grid_SimpleView_Label_" + strIndex;
                            // RegisterName rejects a name that is already in the scope, and
                            // clearing the children leaves names registered, so a name left from
                            // an earlier scan is removed first.
                            if (grid_SimpleView.FindName(l.Name) != null)
                            {
                                grid_SimpleView.UnregisterName(l.Name);
                            }
                            grid_SimpleView.RegisterName(l.Name, l);
                            l.Content = strIndex;
                            l.Foreground = new SolidColorBrush(Colors.Black);
                            l.Background = new SolidColorBrush(Colors.LightGray);
                            l.BorderBrush = new SolidColorBrush(Colors.Blue);
                            l.BorderThickness = new Thickness() { Top = 1, Left = 1, Bottom = 1, Right = 1 };
                            l.Width = 34;
                            l.Height = 26;
                            l.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            l.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            // Tiles are placed by margin; for example, k 19 sits at i 1, j 3, so
                            // Left is 132 and Top is 36.
                            l.Margin = new Thickness() { Left = 44 * j, Top = 36 * i };
                            grid_SimpleView.Children.Add(l);
                            k++;
                            if (k >= m_OnlineTestPingResultList.Count)
                                break;
                        }
                        if (k >= m_OnlineTestPingResultList.Count)
                            break;
                    }
                }
            }));

            // Rows are handed out in Index order; checking the flag for each row lets Stop or
            // closing end the scan between addresses.
            foreach (OnlineTestPingResult result in m_OnlineTestPingResultList)
            {
                if (m_AsyncOnlineTestPingThread_Running == false)
                    return;

                if (string.IsNullOrWhiteSpace(result.IPAddress))
                    continue;
                // Line breaks are removed from the address before it is pinged.
                string address = result.IPAddress.Replace("\r", "").Replace("\n", "");
                TraceRoute traceroute = null;
                // Polls every 500 ms until some pool member has PingFlag false, which caps the
                // pings in flight at the pool size.
                while (true)
                {
                    traceroute = m_TraceRouteList.Find(n => n.PingFlag == false);
                    if (traceroute != null)
                        break;

                    Thread.Sleep(500);

                }

                // Lets the echo handler for this member find the row it is now pinging.
                traceroute.TraceRouteIndex = result.Index;

                // Settings are copied from the row every time, because the member may have served
                // another row before.
                traceroute.PingTimeout = result.PingSettings.PingTimeout;
                traceroute.PingDelay = result.PingSettings.PingDelay;
                traceroute.MaxTtl = result.PingSettings.PingMaxTtl;
                traceroute.PingData = result.PingSettings.PingData;

                traceroute.AsyncComplexPing(address);
            }
        }

        private void EndAsyncOnlineTestPingThread(IAsyncResult result)
        {
            // Runs on the worker's thread after the worker ends, so the button changes go through
            // the dispatcher.
            this.Dispatcher.Invoke((Action)(() =>
            {
                btn_Start.IsEnabled = true;
                btn_Stop.IsEnabled = false;
            }));


            m_AutoResetEvent.Close();
            m_AutoResetEvent.Dispose();
            m_AutoResetEvent = new AutoResetEvent(false);
            // Clearing the flag lets the echo handler show the completion message once the
            // remaining replies mark every row Done.
            m_AsyncOnlineTestPingThread_Running = false;

            // EndInvoke rethrows what the worker threw, so a failed run is shown, not taken for a
            // finished one.
            try
            {
                m_OnlineTestPingThreadDelegate.EndInvoke(result);
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke((Action)(() => MessageBox.Show(ex.Message)));
            }
        }

        /// <summary>
        /// Copies the settings of the row at position index onto the pool member at that same
        /// position, pairing them by position rather than by Index as the worker does.
        /// </summary>
        private void SetPingConfig(int index)
        {
            if (index > m_TraceRouteList.Count)
                return;

            m_TraceRouteList[index].PingTimeout = m_OnlineTestPingResultList[index].PingSettings.PingTimeout;
            m_TraceRouteList[index].PingDelay = m_OnlineTestPingResultList[index].PingSettings.PingDelay;
            m_TraceRouteList[index].MaxTtl = m_OnlineTestPingResultList[index].PingSettings.PingMaxTtl;
            m_TraceRouteList[index].PingData = m_OnlineTestPingResultList[index].PingSettings.PingData;
        }
        #endregion

        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            OnlineTestPing();
        }
        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            // Stops the worker from handing out rows, then ends every pool member, idle ones
            // included.
            m_AsyncOnlineTestPingThread_Running = false;
            for (int i = 0; i < m_TraceRouteCount; i++)
            {
                m_TraceRouteList[i].EndAsyncComplexPing();
            }
        }

        private void cb_All_Click(object sender, RoutedEventArgs e)
        {
            // Returns early while any of the three boxes does not yet exist.
            if (this.cb_All == null || this.cb_Online == null || this.cb_TimeOut == null)
            {
                return;
            }

            // Online and Timeout follow All, so ticking All ticks both and unticking All clears
            // both.
            cb_Online.IsChecked = cb_All.IsChecked;
            cb_TimeOut.IsChecked = cb_All.IsChecked;
            SetDataToUI();
        }
        private void cb_Online_Click(object sender, RoutedEventArgs e)
        {
            if (this.cb_All == null || this.cb_Online == null || this.cb_TimeOut == null)
            {
                return;
            }

            // All is ticked only when both others are; with All ticked, rows whose Result is Other
            // or unset are shown too, which neither box shows alone.
            if (cb_Online.IsChecked == true && cb_TimeOut.IsChecked == true)
            {
                cb_All.IsChecked = true;
            }
            else
            {
                cb_All.IsChecked = false;
            }
            SetDataToUI();
        }
        private void cb_TimeOut_Click(object sender, RoutedEventArgs e)
        {
            if (this.cb_All == null || this.cb_Online == null || this.cb_TimeOut == null)
            {
                return;
            }

            // Same rule as in cb_Online_Click, so the order in which the two boxes are clicked
            // does not matter.
            if (cb_Online.IsChecked == true && cb_TimeOut.IsChecked == true)
            {
                cb_All.IsChecked = true;
            }
            else
            {
                cb_All.IsChecked = false;
            }
            SetDataToUI();
        }
    }

}
