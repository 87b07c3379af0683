/*
 * Serializable record naming one file to upload, with its byte size and local path.
 */
using System;

namespace MelvoDor.Ashx
{
    [Serializable]
    public class UploadFileInfo
    {
        public String FileName { get; set; }
        public long FileSize { get; set; }
        public String FileLocalPath { get; set; }
    }
}
