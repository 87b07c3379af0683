/*
 * Window listing the network adapters' configuration. On load it defines six list view columns,
 * each pairing a header and a width with the property it binds to, and hands them to
 * ControlViewHelper. It then fills the list from NetCore.GetNetworkAdapterConfiguration. Selecting
 * a row shows that adapter's detail lines in the text box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MelvoDor.NetworkAssistant.NetHelper;
using MelvoDor.NetworkAssistant.DataUI;

namespace MelvoDor.NetworkAssistant
{
    /// <summary>
    /// NetworkInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkInfoWindow : Window
    {
        public NetworkInfoWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = "全部网络参数";

            // The columns are set up before ItemsSource is assigned, so they still exist if
            // loading the adapters fails.
            List<ControlViewColumnInformationAttribute> controlViewColumnList = new List<ControlViewColumnInformationAttribute>();
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "网卡名称", UiDataBindingName = "NetworkAdapterName", UiColumnWidth = 260 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "IP地址", UiDataBindingName = "IPAddress", UiColumnWidth = 200 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "子网掩码", UiDataBindingName = "IPSubnet", UiColumnWidth = 140 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "MAC地址", UiDataBindingName = "MACAddress", UiColumnWidth = 130 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "默认网关", UiDataBindingName = "DefaultIPGateway", UiColumnWidth = 140 });
            controlViewColumnList.Add(new ControlViewColumnInformationAttribute() { UiColumnName = "DHCP", UiDataBindingName = "DHCPEnabled", UiColumnWidth = 60 });
            ControlViewHelper.SetListviewView(this.Lv_Data, controlViewColumnList);

            try
            {
                // A failure here only shows its message, and the window stays open with headers
                // and no rows.
                this.Lv_Data.ItemsSource = NetCore.GetNetworkAdapterConfiguration();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Lv_Data_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NetworkAdapterInfo info = this.Lv_Data.SelectedItem as NetworkAdapterInfo;
            // SelectedItem is null when the selection is cleared, so the text box is emptied
            // instead of the code throwing.
            this.tbx_Details.Text = (info == null) ? "" : string.Join(Environment.NewLine, info.Details);
        }
    }
}
