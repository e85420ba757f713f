/*
 * Dialog telling the user that special videos need a subscription. Its buy button sets
 * Config.gopayment, loads the purchase URL in the main browser and closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObbeNix
{
    class subscribtion : Form
    {
        public subscribtion()
        {
            Text = "اشتراک ویژه";
            RightToLeft = RightToLeft.Yes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 130);
            Label label = new Label();
            label.Text = "برای دیدن و دانلود ویدیوهای ویژه باید اشتراک تهیه کنید";
            label.SetBounds(10, 15, 360, 60);
            Button buy = new Button();
            buy.Text = "خرید اشتراک";
            buy.SetBounds(140, 85, 100, 30);
            buy.Click += (s, e) =>
            {
                // gopayment is set before the purchase page starts loading; Form1.main must
                // already hold the main window.
                Config.gopayment = true;
                Form1.main.browser.Load(Config.GetPurchaseUrl());
                Close();
            };
            Controls.Add(label);
            Controls.Add(buy);
        }
    }
}
