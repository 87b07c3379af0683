/*
 * Appends text to a named file in an export folder under the application's base directory,
 * creating the folder when absent, then offers to open that folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;

namespace MelvoDor.NetworkAssistant
{
    public class SaveDatas
    {
        public static void Save(string file_name, string data)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory + save_dir;

            if (Directory.Exists(dir) == false)
            {
                Directory.CreateDirectory(dir);
            }

            // Windows file names cannot contain colons, so an IPv6 target such as fe80::1 is
            // stored as fe80--1.
            file_name = file_name.Replace(":", "-");

            File.AppendAllText(dir + "\\" + file_name, data);

            if (MessageBox.Show("文件保存成功!" + Environment.NewLine +
                "文件名 : " + file_name + Environment.NewLine +
                "是否打保存文件夹?",

            "", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                Process.Start(dir);
            }
        }

        static string save_dir = "ExportData";
    }
}
