/*
 * Hosts the WPF application, creates one settings window during initialization, and shows and
 * activates that same window each time the host receives an invoke-command request.
 */
using System;
using FrozenLib.Framework.AppServer;

namespace Hayate
{
    public class App : AppServerProgramBase_Wpf
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new App().Run(args);
        }

        MainWindow window;

        protected override void OnInit()
        {
            base.OnInit();

            window = new MainWindow();
            Windows.Add(window);
        }

        protected override void OnInvokeCommand(InvokeCommandEvnetArgs e)
        {
            window.Show();
            window.Activate();
        }
    }
}
