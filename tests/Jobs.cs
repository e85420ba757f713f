// One test a job of each program, compiled into ObbeNix.Tests and (with CYRONIX defined) into CyroNix.Tests.
// The program starts as Program.Main starts it, against the stand-in server, and is used through its browser's links.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using Xunit;
#if CYRONIX
using CyroNix;
#else
using ObbeNix;
#endif

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class App : IDisposable
    {
        public const string Server = "https://localhost:8443";
#if CYRONIX
        public const string Brand = "CyroNix", Site = Server + "/kids2/";
#else
        public const string Brand = "ObbeNix", Site = Server + "/wellanix/";
#endif
        public static readonly string Vlc = Path.Combine(FileUtils.currentlocation, "vlc", "vlc.exe.log");
        public static readonly string EagleGet = Path.Combine(FileUtils.currentlocation, "EagleGet", "eg.exe.log");
        public static readonly string Explorer = Environment.GetEnvironmentVariable("PATH").Split(':')
            .Select(dir => Path.Combine(dir, "explorer.exe")).First(File.Exists) + ".log";
        private readonly Thread ui;

        // Signed out, nothing downloaded today, the players' logs empty.
        public static void Reset()
        {
            foreach (string file in new[] { "status", "user.json", "downloads", Vlc, EagleGet, Explorer })
                File.Delete(Path.Combine(FileUtils.currentlocation, file));
            Config.userinf = new UserInf();
            Config.gopayment = false;
        }

        public App()
        {
            Config.Domain = Server;
            Form1.main = null;
            ui = new Thread(() => Application.Run(new Form1()));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Until(() => Links().Any());
        }

        public static string Log(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        public T On<T>(Func<T> action)
        {
            return (T)Form1.main.Invoke(action);
        }

        public void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !(Form1.main != null && Form1.main.IsHandleCreated && On(condition)); i++)
                Thread.Sleep(100);
        }

        public List<string> Links()
        {
            return Form1.main.browser.Controls.OfType<LinkLabel>().Select(l => (string)l.Tag).ToList();
        }

        public string Page()
        {
            return On(() => Form1.main.browser.Controls[0].Text);
        }

        public string Link(string text)
        {
            return On(() => (string)Form1.main.browser.Controls.OfType<LinkLabel>().First(l => l.Text == text).Tag);
        }

        // Loads the url and answers each dialog that opens (by default it closes it); returns "Type: first label" of each.
        public List<string> Open(string url, Action<Form> answer = null)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            On(() => { Form1.main.browser.Load(url); return 0; });
            for (int idle = 0; idle < 12; idle++)
            {
                Thread.Sleep(200);
                foreach (Form dialog in On(() => Application.OpenForms.Cast<Form>().Where(f => f != Form1.main && f.Visible).ToList()))
                {
                    if (!answered.Add(dialog))
                        continue;
                    seen.Add(dialog.GetType().Name + ": " + On(() => dialog.Controls.OfType<Label>().First().Text));
                    Form1.main.BeginInvoke(answer ?? (d => d.Close()), dialog);
                    idle = 0;
                }
            }
            return seen;
        }

        public static void Click(Form dialog, string button)
        {
            dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        // The dialogs still open, which it closes.
        public List<string> CloseDialogs()
        {
            return On(() =>
            {
                var open = Application.OpenForms.Cast<Form>().Where(f => f != Form1.main).Reverse().ToList();
                open.ForEach(f => f.Close());
                return open.Select(f => f.GetType().Name).ToList();
            });
        }

        public List<string> SignIn(string email, string password)
        {
            return Open(Site + "user/login", d =>
            {
                if (d is Login)
                {
                    var boxes = d.Controls.OfType<TextBox>().ToList();
                    boxes[0].Text = email;
                    boxes[1].Text = password;
                    Click(d, "ورود");
                }
                else
                    d.Close();
            });
        }

        public void Dispose()
        {
            if (!ui.IsAlive)
                return;
            CloseDialogs();
            On(() => { Form1.main.Close(); return 0; });
            ui.Join();
        }
    }

    public class Jobs : IDisposable
    {
        private const string Upgrade = "customMessage: برای دیدن این ویدیو باید به نسخه ویژه ارتقا دهید";
        private readonly App app;

        public Jobs()
        {
            App.Reset();
            app = new App();
        }

        public void Dispose()
        {
            app.Dispose();
        }

        [Fact]
        public void Start_ShowsTheSiteHomeWithTheServersSettings()
        {
            Assert.Equal(App.Site, app.On(() => Form1.main.browser.Address));
            Assert.Equal(App.Server + "/pay/", Config.appconfig.PaymentLink);
            Assert.Contains(app.Links(), l => l.Contains("type=vlc"));
        }

        [Fact]
        public void TeaserAndSeries_ShowTheirTitlesAndPlayInTheChosenPlayer()
        {
            var seen = app.Open(app.Link("پخش سفر به ماه | تیزر"), d => App.Click(d, "VLC"));
            Assert.Equal(new[] { "SelectPlayer: " + App.Brand + " | سفر به ماه | تیزر" }, seen);
            Assert.Contains("moon-teaser.mp4 --meta-title " + App.Brand + " | سفر به ماه | تیزر --video-on-top", App.Log(App.Vlc));

            seen = app.Open(app.Link("پخش خانه کوچک | 1 تیزر"), d => App.Click(d, "EagleGet"));
            Assert.Equal(new[] { "SelectPlayer: " + App.Brand + " | خانه کوچک | فصل 1   قسمت 1 تیزر | زیرنویس 720" }, seen);
            Assert.Equal("https://localhost:8443/media/house-s1-teaser.mp4\n", App.Log(App.EagleGet));
        }

        [Fact]
        public void PaidVideo_AsksToSignInThenToSubscribeThenPlays()
        {
            string paid = app.Link("پخش سفر به ماه | فیلم کامل");
            Assert.Equal(new[] { Upgrade, "Login: ایمیل" }, app.Open(paid));
            Assert.Equal(new[] { Upgrade, "Login: ایمیل" }, app.Open(paid.Replace("&l=", "&l=" + Uri.EscapeDataString("تیزر *"))));

            app.SignIn("sara@example.com", "sara-pass");
            Assert.Equal(new[] { Upgrade, "subscribtion: برای دیدن و دانلود ویدیوهای ویژه باید اشتراک تهیه کنید" }, app.Open(paid));

            using (var web = new WebClient())
                web.UploadString(App.Site + "test/subscription?user_id=8", "");
            app.SignIn("reza@example.com", "reza-pass");
            Assert.Equal(new[] { "SelectPlayer: " + App.Brand + " | سفر به ماه | فیلم کامل" }, app.Open(paid));
        }

        [Fact]
        public void Download_GoesToTheShellUpToTheDailyLimit()
        {
            string download = app.Link("دانلود سفر به ماه | تیزر");
            Assert.Empty(app.Open(download));
            Assert.Contains(App.Server + "/media/moon-teaser.mp4", App.Log(App.Explorer));
            Assert.Equal(1, FileUtils.GetDownloadcount());

            while (FileUtils.GetDownloadcount() <= Convert.ToInt32(Config.appconfig.winapp_download_limit))
                FileUtils.AddDownloadcount();
            Assert.Equal(new[] { "customMessage: ظرفیت تعداد دانلود امروز برای شما به پایان رسید" }, app.Open(download));

            Assert.Empty(app.Open(App.Site + "download?type=idm&pid=" + Uri.EscapeDataString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("C:\\Windows\\notepad.exe")))));
            Assert.Equal(1, App.Log(App.Explorer).Split('\n').Count(l => l != ""));
        }

        [Fact]
        public void SignIn_ChecksTheFieldsAndStaysSignedInAfterARestart()
        {
            Assert.Equal(new[] { "Login: ایمیل", "customMessage: ایمیل و رمز عبور را وارد کنید" }, app.SignIn("", ""));
            Assert.Equal(new[] { "Login" }, app.CloseDialogs());
            Assert.Equal(new[] { "Login: ایمیل", "customMessage: ایمیل یا رمز عبور اشتباه است" }, app.SignIn("sara@example.com", "wrong"));
            Assert.Equal(new[] { "Login" }, app.CloseDialogs());
            Assert.Equal(0, FileUtils.GetStatus());

            Assert.Equal(new[] { "Login: ایمیل" }, app.SignIn("sara@example.com", "sara-pass"));
            Assert.Contains("سلام سارا", app.Page());
            app.Dispose();
            Config.userinf = new UserInf();
            using (var restarted = new App())
            {
                Assert.Equal(1, FileUtils.GetStatus());
                Assert.Equal("7", Config.userinf.user_id);
            }
        }

        [Fact]
        public void SignOut_DropsTheDevice()
        {
            app.SignIn("sara@example.com", "sara-pass");
            app.Open(app.Link("خانه"));
            app.Open(app.Link("خروج"));
            Assert.Equal(0, FileUtils.GetStatus());
            Assert.Contains("از حساب خود خارج شدید", app.Page());
            app.Open(Config.GetLoginUrl());
            Assert.Contains("وارد نشده‌اید", app.Page());
        }

        [Fact]
        public void Purchase_ShowsThePlansAndOpensThePaymentPage()
        {
            Assert.Equal(new[] { "subscribtion: برای دیدن و دانلود ویدیوهای ویژه باید اشتراک تهیه کنید" },
                app.Open(app.Link("خرید اشتراک"), d => App.Click(d, "خرید اشتراک")));
            app.Open(app.Link("اشتراک سه ماهه"));
            Assert.Contains(App.Server + "/pay/createtransaction.php?msisdn=09120000000&period=3", App.Log(App.Explorer));
        }

        [Fact]
        public void SocialAndAppLinks_OpenThroughTheShell()
        {
            foreach (string link in new[] { "تلگرام", "اینستاگرام", "واتس‌اپ", "برنامه vlcplayer" })
                app.Open(app.Link(link));
            Assert.Equal(new[] { "https://t.me/streamsupport", "https://www.instagram.com/streamsupport", "whatsapp://send?phone=989120000000",
                FileUtils.currentlocation + "\\vlc\\vlc.exe" }, App.Log(App.Explorer).Trim().Split('\n'));
        }

        [Fact]
        public void RightClick_ShowsNoMenu()
        {
            var model = new MenuModel();
            model.AddItem(CefMenuCommand.Reload, "Reload");
            Form1.main.browser.MenuHandler.OnBeforeContextMenu(Form1.main.browser, null, null, null, model);
            Assert.Equal(0, model.Count);
        }

        [Fact]
        public void SetOpacity_ScalesTheAlpha()
        {
            var bitmap = new Bitmap(2, 2);
            bitmap.SetPixel(1, 1, Color.Red);
            Color faded = bitmap.SetOpacity(0.5f).GetPixel(1, 1);
            Assert.InRange(faded.A, 126, 129);
        }
    }
}
