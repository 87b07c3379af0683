/*
 * Turns an OnlineTestPingResult_Result into a fixed Chinese display label for binding. In the
 * reverse direction it turns booleans, integers or the two yes/no labels into a bool, and gives
 * DependencyProperty.UnsetValue for anything else.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

namespace MelvoDor.NetworkAssistant.NetHelper
{
    [ValueConversion(typeof(OnlineTestPingResult_Result), typeof(string))]
    public class ListViewValueConverter_OnlineTestPingResult : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires the bound value to be the enum itself, and any other type
            // throws here.
            OnlineTestPingResult_Result invalue = (OnlineTestPingResult_Result)value;

            string ret = String.Empty;
            switch (invalue)
            {
                case OnlineTestPingResult_Result.None:
                    ret = "未测试";
                    break;
                case OnlineTestPingResult_Result.PingPass:
                    ret = "通过";
                    break;
                case OnlineTestPingResult_Result.Timeout:
                    ret = "超时";
                    break;
                case OnlineTestPingResult_Result.Other:
                    ret = "其他错误";
                    break;
                default:
                    // Values outside the named members show an undefined-state label with the raw
                    // number, for example a cast integer 7 prints as 7 inside the brackets.
                    ret = "未定义状态值 [" + invalue.ToString() + "]";
                    break;
            }
            return ret;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack does not rebuild the enum: it returns a bool, and it matches the "是"/"否"
            // strings that NetCore writes for DHCPEnabled.
            string stringValue = value as string;

            if (value.GetType() == typeof(System.Boolean))
            {
                return value;
            }

            if (value.GetType() == typeof(System.Int16) || value.GetType() == typeof(System.Int32) || value.GetType() == typeof(System.Int64))
            {
                // Any Int16, Int32 or Int64 is widened to long, so 0 gives false and every other
                // value, negatives included, gives true.
                if (System.Convert.ToInt64(value) == 0)
                    return false;
                else
                    return true;
            }

            bool resultBool;
            // stringValue is null for non-strings and TryParse fails on null, so only strings
            // reach the checks below. Text such as "True" still gets UnsetValue, because only "是"
            // and "否" are matched.
            if (value.GetType() == typeof(System.String) || Boolean.TryParse(stringValue, out resultBool))
            {
                if ((string)value == "是")
                {
                    return true;
                }
                else if ((string)value == "否")
                {
                    return false;
                }
                else
                {
                    return DependencyProperty.UnsetValue;
                }
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

}
