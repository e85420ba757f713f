/*
 * Checks two CyroNix-only branches through the shared App harness. A social link pointing at a
 * local file path must never reach the shell. A play link whose title holds quotes and whose media
 * address ends in a backslash must reach VLC with both dropped.
 */
using System;
using CyroNix;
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
        public void SocialLinksMustBeWebOrWhatsappUrls()
        {
            using (var app = new App())
                app.Open("file:///tmp/t.me/streamsupport");
            Assert.Equal("", App.Log(App.Explorer));
        }

        [Fact]
        public void QuotesAndATrailingBackslashAreKeptOutOfVlcsArguments()
        {
            using (var app = new App())
                app.Open(App.Site + "play?type=vlc&vt=m&l=" + Uri.EscapeDataString("تیزر") + "&t=" + Uri.EscapeDataString("\"Moon\"") + "&pid="
                    + Uri.EscapeDataString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("https://localhost:8443/media/moon.mp4\\"))), d => App.Click(d, "VLC"));
            // The expected line shows the title and the media address with the quotes and the
            // backslash removed.
            Assert.Equal("-vvv https://localhost:8443/media/moon.mp4 --meta-title CyroNix | Moon | تیزر --video-on-top\n", App.Log(App.Vlc));
        }
    }
}
