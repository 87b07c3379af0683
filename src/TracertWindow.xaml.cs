/*
 * Code-behind for a route-tracing window: Window_Loaded wires the shared TraceRoute's echo,
 * message and exception events to append lines to the result box, the start button parses the TTL
 * box and starts an asynchronous trace to the typed address, and the stop button ends it. Results
 * can be cleared, or saved through SaveDatas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using MelvoDor.NetworkAssistant.NetHelper;

namespace MelvoDor.NetworkAssistant
{
    /// <summary>
    /// TracertWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TracertWindow : Window
    {
        TraceRoute traceRoute = new TraceRoute();

        public TracertWindow()
        {
            InitializeComponent();
        }

        private void btn_Tracert_Start_Click(object sender, RoutedEventArgs e)
        {
            int ttl = 0;

            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text; the catch reports
                // it and returns before the trace object is touched.
                ttl = int.Parse(this.tbx_Ttl.Text);
            }
            catch
            {
                MessageBox.Show("TTL值有误", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            traceRoute.MaxTtl = ttl;

            traceRoute.AsyncGetTraceRoute(this.tbx_TargetAddress.Text);
        }

        private void btn_Clear_Click(object sender, RoutedEventArgs e)
        {
            this.tbx_Result.Text = "";
        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // The timestamp format contains no colons, though the typed address still goes through
            // SaveDatas' colon replacement.
            SaveDatas.Save("Tracert_" + this.tbx_TargetAddress.Text + "_" +
                DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".txt", this.tbx_Result.Text);
        }

        private void tbx_Result_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Scrolling to the end after each append keeps the latest hop line visible.
            if (sender is TextBox == false) return;

            ((TextBox)sender).ScrollToEnd();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "Tracert 路由追踪";

            traceRoute.TraceRouteIndex = 0;

            traceRoute.OnEcho += (PingReply reply, string echo) =>
            {
                // Handlers append through Dispatcher.Invoke because a TextBox may only be changed
                // on its UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.tbx_Result.Text += (echo + Environment.NewLine);
                }));
            };

            traceRoute.OnMessage += (string msg) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.tbx_Result.Text += (msg + Environment.NewLine);
                }));
            };

            traceRoute.OnException += (Exception ex) =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.tbx_Result.Text += (ex.Message + Environment.NewLine);
                }));
            };
        }

        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            this.traceRoute.EndAsyncGetTraceRoute();
        }
    }
}
