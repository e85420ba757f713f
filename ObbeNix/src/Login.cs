/*
 * Dialog that posts email, password and the device fingerprint to the login endpoint and reads the
 * JSON reply. On a success status it stores the user in Config.userinf, saves the raw reply to
 * user.json and sets the status file to 1, which is what Form1 reads on the next start. It then
 * loads the login URL in the main browser and closes; otherwise it shows the reply's message.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObbeNix
{
    class Login : Form
    {
        private TextBox email = new TextBox();
        private TextBox password = new TextBox();

        public Login()
        {
            Text = "ورود به حساب";
            RightToLeft = RightToLeft.Yes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 160);
            Label emailLabel = new Label();
            emailLabel.Text = "ایمیل";
            emailLabel.SetBounds(250, 20, 80, 25);
            email.SetBounds(10, 20, 230, 25);
            Label passwordLabel = new Label();
            passwordLabel.Text = "رمز عبور";
            passwordLabel.SetBounds(250, 60, 80, 25);
            password.SetBounds(10, 60, 230, 25);
            password.PasswordChar = '*';
            Button login = new Button();
            login.Text = "ورود";
            login.SetBounds(120, 105, 100, 30);
            login.Click += Login_Click;
            AcceptButton = login;
            Controls.AddRange(new Control[] { emailLabel, email, passwordLabel, password, login });
        }

        private void Login_Click(object sender, EventArgs e)
        {
            // The email is trimmed both for this check and when sent; the password is used as
            // typed, so a password of only spaces passes.
            if (email.Text.Trim() == "" || password.Text == "")
            {
                new customMessage("ورود به حساب", "ایمیل و رمز عبور را وارد کنید", "خواندم").ShowDialog();
                return;
            }
            NameValueCollection data = new NameValueCollection();
            data["email"] = email.Text.Trim();
            data["password"] = password.Text;
            data["deviceid"] = FingerPrint.Value();
            string reply;
            using (WebClient client = new WebClient())
            {
                // UploadValues posts the fields form-encoded; a network error throws out of the
                // click handler.
                reply = Encoding.UTF8.GetString(client.UploadValues(Config.GetLoginDataUrl(), data));
            }
            // The reply is parsed twice: first as Status to test the outcome, then as UserInf for
            // the user fields.
            if (JsonConvert.DeserializeObject<Status>(reply).status == "success")
            {
                Config.userinf = JsonConvert.DeserializeObject<UserInf>(reply);
                File.WriteAllText(Path.Combine(FileUtils.currentlocation, "user.json"), reply);
                FileUtils.UpdateStatus(1);
                Form1.main.browser.Load(Config.GetLoginUrl());
                Close();
            }
            else
            {
                new customMessage("ورود به حساب", (string)JObject.Parse(reply)["message"], "خواندم").ShowDialog();
            }
        }
    }
}
