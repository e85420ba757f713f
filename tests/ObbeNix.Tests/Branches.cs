/*
 * Checks two ObbeNix-only branches through the shared App harness. With downloads switched off, a
 * download link asks for an upgrade and a sign-in and never reaches the shell. A download count
 * stored under yesterday's date reads as zero and restarts at one.
 */
using System;
using System.IO;
using ObbeNix;
using Xunit;

namespace Tests
{
    public class Branches
    {
        public Branches()
        {
            App.Reset();
        }

        [Fact]
        public void DownloadsWhenDisabledAskToSignIn()
        {
            using (var app = new App())
            {
                Config.appconfig.winapp_download_enabled = "0";
                Assert.Equal(new[] { "customMessage: برای دانلود این ویدیو باید به نسخه ویژه ارتقا دهید", "Login: ایمیل" },
                    app.Open(app.Link("دانلود سفر به ماه | تیزر")));
                Assert.Equal("", App.Log(App.Explorer));
            }
        }

        [Fact]
        public void TheDownloadCountStartsAgainOnANewDay()
        {
            // Yesterday's date with a count of 9, so reading 0 shows that a count from an earlier
            // day is not carried over.
            File.WriteAllText(Path.Combine(FileUtils.currentlocation, "downloads"), DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + " 9");
            Assert.Equal(0, FileUtils.GetDownloadcount());
            FileUtils.AddDownloadcount();
            Assert.Equal(1, FileUtils.GetDownloadcount());
        }
    }
}
