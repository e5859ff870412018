// Stand-in for the maker's FrozenLib library (FrozenLib.Framework.AppServer): a single-instance WPF
// program. A later invocation hands itself to the running instance by connecting to its named pipe.
using System;
using System.Collections.ObjectModel;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace FrozenLib.Framework.AppServer
{
    public class InvokeCommandEvnetArgs : EventArgs
    {
    }

    public abstract class AppServerProgramBase_Wpf
    {
        private readonly Collection<Window> windows = new Collection<Window>();

        /// <summary>
        /// The program runs until every window added here has closed.
        /// </summary>
        public Collection<Window> Windows
        {
            get
            {
                return windows;
            }
        }

        public void Run(string[] args)
        {
            var name = string.Format("{0}.{1}", Assembly.GetEntryAssembly().GetName().Name, Environment.UserName);
            bool isFirst;
            using (new Mutex(true, name, out isFirst))
            {
                if (!isFirst)
                {
                    using (var pipe = new NamedPipeClientStream(".", name, PipeDirection.Out))
                        pipe.Connect();
                    return;
                }

                var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                OnInit();
                var open = windows.Count;
                foreach (var w in windows)
                    w.Closed += (sender, e) => { if (--open == 0) app.Shutdown(); };
                OnInvokeCommand(new InvokeCommandEvnetArgs());
                new Thread(() => Listen(name, app)) { IsBackground = true }.Start();
                app.Run();
            }
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnInvokeCommand(InvokeCommandEvnetArgs e)
        {
        }

        private void Listen(string name, Application app)
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(name, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    app.Dispatcher.BeginInvoke(new Action(() => OnInvokeCommand(new InvokeCommandEvnetArgs())));
                }
            }
        }
    }
}
