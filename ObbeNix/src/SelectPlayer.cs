/*
 * Dialog that shows a title and three buttons. Each button hands the URL to one external program
 * through a single shared BrowserRequestHandler and then closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObbeNix
{
    class SelectPlayer : Form
    {
        public SelectPlayer(string url, string title)
        {
            Text = "انتخاب پخش کننده";
            RightToLeft = RightToLeft.Yes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            Label label = new Label();
            label.Text = title;
            label.SetBounds(10, 15, 400, 60);
            Controls.Add(label);
            BrowserRequestHandler handler = new BrowserRequestHandler();
            // The three 100-wide buttons sit on one row at x 290, 160 and 30, inside the 420-wide
            // client area.
            AddPlayer("VLC", 290, () => handler.SendLinkToVLC(url, title));
            AddPlayer("IDM", 160, () => handler.SendLinkToIdm(url));
            AddPlayer("EagleGet", 30, () => handler.SendLinkToEagle(url));
        }

        private void AddPlayer(string name, int left, MethodInvoker send)
        {
            Button button = new Button();
            button.Text = name;
            button.SetBounds(left, 85, 100, 30);
            button.Click += (s, e) =>
            {
                // If send throws, Close is skipped and the dialog stays open.
                send();
                Close();
            };
            Controls.Add(button);
        }
    }
}
