/*
 * Builds per-user paths under the local application data folder and creates the app's folder when
 * it is missing, so callers get a usable location for the config and settings files.
 */
using System;
using System.IO;

namespace MelvoDor.NetworkAssistant
{
    public static class AppPath
    {
        private static String m_AppName = "\\NetworkAssistant";

        private static String m_FilePath_Settings = "\\settings.usx";

        private static String m_FilePath_Config = "\\config.usx";

        public static String GetPathLocalApplicationData()
        {
            String mAppPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The folder and file names carry their own leading backslash, so plain string
            // concatenation yields a Windows path.
            mAppPath += m_AppName;
            if (!Directory.Exists(mAppPath))
            {
                Directory.CreateDirectory(mAppPath);
            }
            return mAppPath;
        }

        public static String GetPathConfig()
        {
            // Each call checks for the folder again before the file name is appended.
            String mFilePath = GetPathLocalApplicationData();
            mFilePath += m_FilePath_Config;
            return mFilePath;
        }

        public static String GetPathSettings()
        {
            String mFilePath = GetPathLocalApplicationData();
            mFilePath += m_FilePath_Settings;
            return mFilePath;
        }
    }
}
