/*
 * Describes one HTTP request: the target URL, the method, flags for whether URL parameters, post
 * data and upload files apply, and the entries for each. Clone builds an independent copy, so one
 * record can be edited without changing the other.
 */
using System;
using System.Collections.Generic;

namespace MelvoDor.Ashx
{
    /// <summary>
    /// The collections are public fields, so they are serialized along with the private backing
    /// fields.
    /// </summary>
    [Serializable]
    public class UrlRecord
    {
        private String m_TargetUrl = String.Empty;

        public String TargetUrl
        {
            get { return m_TargetUrl; }
            set { m_TargetUrl = value; }
        }

        /// <summary>
        /// A new record is a GET with all three flags false.
        /// </summary>
        private HttpMethod m_Method = HttpMethod.HttpGet;
        public HttpMethod Method
        {
            get { return m_Method; }
            set { m_Method = value; }
        }

        private Boolean m_UseUrlParameters;
        public Boolean UseUrlParameters
        {
            get { return m_UseUrlParameters; }
            set { m_UseUrlParameters = value; }
        }

        private Boolean m_UsePostData;
        public Boolean UsePostData
        {
            get { return m_UsePostData; }
            set { m_UsePostData = value; }
        }

        private Boolean m_UseUploadFile;
        public Boolean UseUploadFile
        {
            get { return m_UseUploadFile; }
            set { m_UseUploadFile = value; }
        }

        /// <summary>
        /// Nothing here clears a collection when its flag is turned off, so its entries survive the
        /// flag being switched back on.
        /// </summary>
        public Dictionary<String, String> UrlParameters = new Dictionary<String, String>();
        public Dictionary<String, String> PostData = new Dictionary<String, String>();
        public List<UploadFileInfo> UploadFileList = new List<UploadFileInfo>();

        /// <summary>
        /// Returns only the URL, which is an empty string on a new record.
        /// </summary>
        public override String ToString()
        {
            return m_TargetUrl;
        }

        public UrlRecord Clone()
        {
            UrlRecord mUrlRecord = new UrlRecord();
            mUrlRecord.TargetUrl = this.TargetUrl;
            mUrlRecord.Method = this.Method;
            mUrlRecord.UseUrlParameters = this.UseUrlParameters;
            mUrlRecord.UsePostData = this.UsePostData;
            mUrlRecord.UseUploadFile = this.UseUploadFile;
            // Entries are copied into the clone's own dictionaries. The source keys are already
            // unique, so Add never hits a duplicate key.
            foreach(KeyValuePair<String,String> item in this.UrlParameters)
            {
                mUrlRecord.UrlParameters.Add(item.Key,item.Value);
            }
            foreach(KeyValuePair<String,String> item in this.PostData)
            {
                mUrlRecord.PostData.Add(item.Key,item.Value);
            }
            // Each upload entry is rebuilt as a new object, so the two lists share no entries;
            // only the name, size and local path are copied.
            foreach(UploadFileInfo item in this.UploadFileList)
            {
                mUrlRecord.UploadFileList.Add(new UploadFileInfo()
                {
                    FileName=item.FileName,
                    FileSize=item.FileSize,
                    FileLocalPath=item.FileLocalPath
                });
            }
            return mUrlRecord;
        }
    }
}
