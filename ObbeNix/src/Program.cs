/*
 * Entry point: an optional first argument replaces Config.Domain before Form1 is built, because
 * its constructor uses that domain.
 */
using System;
using System.Windows.Forms;

namespace ObbeNix
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Config.Domain = args[0];
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
