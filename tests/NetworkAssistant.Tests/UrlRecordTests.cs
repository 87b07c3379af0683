/*
 * Checks that UrlRecord.Clone copies the method, the flag, the parameter and post dictionaries and
 * the upload entries, so edits to the copy leave the original untouched.
 */
using MelvoDor.Ashx;
using Xunit;

namespace NetworkAssistant.Tests
{
    public class UrlRecordTests
    {
        [Fact]
        public void CloneOwnsItsDictionariesAndFiles()
        {
            var record = new UrlRecord { TargetUrl = "http://127.0.0.1/a", Method = HttpMethod.HttpPost, UsePostData = true };
            record.UrlParameters.Add("k", "v");
            record.PostData.Add("p", "q");
            record.UploadFileList.Add(new UploadFileInfo { FileName = "a.txt", FileSize = 3, FileLocalPath = "/tmp/a.txt" });

            UrlRecord copy = record.Clone();
            copy.UrlParameters["k"] = "changed";
            copy.PostData.Clear();
            // Renaming the copy's file leaves the original's entry intact, so the file entries are
            // copied, not shared.
            copy.UploadFileList[0].FileName = "b.txt";

            // ToString gives the bare target URL here, although the copy holds a URL parameter.
            Assert.Equal("http://127.0.0.1/a", copy.ToString());
            Assert.Equal(HttpMethod.HttpPost, copy.Method);
            Assert.True(copy.UsePostData);
            Assert.Equal("v", record.UrlParameters["k"]);
            Assert.Equal("q", record.PostData["p"]);
            Assert.Equal("a.txt", record.UploadFileList[0].FileName);
            Assert.Equal(3, copy.UploadFileList[0].FileSize);
            Assert.Equal("/tmp/a.txt", copy.UploadFileList[0].FileLocalPath);
        }
    }
}
