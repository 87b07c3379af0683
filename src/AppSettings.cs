/*
 * Plain data classes that hold the ping options, the mode, the window placement and the collected
 * results, with defaults that make a new instance usable at once.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace MelvoDor.NetworkAssistant
{
    public class AppSettings
    {
        public String TargetAddressList {get; set;}
        /// <summary>
        /// Timeout, delay, TTL and count are kept as strings, so any conversion to numbers happens
        /// wherever they are read.
        /// </summary>
        public String PingTimeout {get;  set;}
        public String PingDelay {get;  set;}
        public String PingTtl {get;  set;}
        public String PingData {get; set;}
        public String Mode { get; set; }
        public Boolean PingLimited { get; set; }
        public String PingCount { get; set; }
        public Boolean AutoClearLastResult { get; set; }
        public Boolean Topmost { get; set; }
        /// <summary>
        /// Starts as an empty list, so results can be added to a new instance without a null check.
        /// </summary>
        public List<ResultData> ResultDataList { get; set; } = new List<ResultData>();
        /// <summary>
        /// A public field rather than a property, defaulting to 1440 by 900 at the top-left corner,
        /// with WindowState left at its default.
        /// </summary>
        public WindowPosition WindowPosition = new WindowPosition()
        {
            Top=0,
            Left=0,
            Width=1440,
            Height=900
        };
    }

    public class WindowPosition
    {
        public WindowState WindowState {get;set;}
        public double Top { get; set; }
        public double Left { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }

    public class ResultData
    {
        public String TargetAddress { get; set; }
        public String IpAddress { get; set; }
        public String Info { get; set; }
        public String Result { get; set; }
    }
}
