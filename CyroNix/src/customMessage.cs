/*
 * Fixed-size right-to-left dialog with a title, a message label and a single button whose only
 * action is to close the form; callers show it modally and continue once it closes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CyroNix
{
    class customMessage : Form
    {
        public customMessage(string title, string message, string buttonText)
        {
            Text = title;
            RightToLeft = RightToLeft.Yes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 130);
            Label label = new Label();
            label.Text = message;
            label.SetBounds(10, 15, 360, 60);
            Button button = new Button();
            button.Text = buttonText;
            button.SetBounds(140, 85, 100, 30);
            button.Click += (s, e) => Close();
            Controls.Add(label);
            Controls.Add(button);
        }
    }
}
