/*
 * Chooses a fresh foreground and background style for each ListView row from the Result of the
 * OnlineTestPingResult shown in it, so rows are coloured by ping outcome.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelvoDor.NetworkAssistant.NetHelper
{
    public class ListViewItemStyleSelector_OnlineTestPingResult_Result : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = new Style();
            style.TargetType = typeof(ListViewItem);

            Setter setterForeground = new Setter();
            Setter setterBackground = new Setter();
            setterForeground.Property = ListViewItem.ForegroundProperty;
            setterBackground.Property = ListViewItem.BackgroundProperty;

            // The row's data item is looked up again through the owning ListView's container
            // generator rather than taken from the item argument, and the cast that follows
            // requires every row to hold an OnlineTestPingResult.
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(container) as ListView;
            object value = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            OnlineTestPingResult pingResult = (OnlineTestPingResult)value;

            setterForeground.Value = Brushes.Black;
            setterBackground.Value = Brushes.Transparent;
            switch (pingResult.Result)
            {
                case OnlineTestPingResult_Result.None:
                    setterForeground.Value = Brushes.Black;
                    setterBackground.Value = Brushes.Transparent;
                    break;
                case OnlineTestPingResult_Result.PingPass:
                    setterForeground.Value = Brushes.White;
                    setterBackground.Value = Brushes.Green;
                    break;
                case OnlineTestPingResult_Result.Timeout:
                    setterForeground.Value = Brushes.Red;
                    setterBackground.Value = Brushes.LightGray;
                    break;
                case OnlineTestPingResult_Result.Other:
                    setterForeground.Value = Brushes.Yellow;
                    setterBackground.Value = Brushes.Red;
                    break;
                // Any numeric value outside the four named members, such as an integer cast to the
                // enum, ends up here and shows white on red.
                default:
                    setterForeground.Value = Brushes.White;
                    setterBackground.Value = Brushes.Red;
                    break;
            }


            // A new Style and new setters are built on every call, so rows never share setter
            // instances.
            style.Setters.Add(setterForeground);
            style.Setters.Add(setterBackground);
            return style;
        }
    }
}
