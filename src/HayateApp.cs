/*
 * Controls a separate helper executable whose file name depends on the process bitness, and keeps
 * its settings, a Startup-folder shortcut and its running state in step. Property setters change
 * the loaded config or the startup flag and raise IsModified. Run, Exit and Apply launch the
 * helper with command-line switches, and Save rewrites the shortcut and config, then clears
 * IsModified. The running state is found by launching the helper with a check switch and reading
 * its exit code. Changes are reported through IsRunningChanged and IsModifiedChanged.
 */
using System;
using System.Linq;
using System.Diagnostics;
using FrozenLib;
using FrozenLib.IO;
using FrozenLib.Windows.Shell;
using FrozenLib.Wpf;
using System.Runtime.InteropServices;

namespace Hayate
{
    public class HayateApp
    {
        private readonly LocalPath exe;

        private bool startup;
        private bool isRunning;
        private bool isModified;
        private HayateConfig config = HayateConfig.Load();

        public HayateApp()
        {
            // A pointer size of 8 bytes means a 64-bit process, so a 64-bit host targets
            // Hayate.x86-64.exe and a 32-bit one targets Hayate.x86-32.exe.
            var exeSizePart = Marshal.SizeOf(typeof(IntPtr)) == 8 ? "64" : "32";
            exe = LocalPath.ApplicationDirectory[string.Format("Hayate.x86-{0}.exe", exeSizePart)];

            // Startup counts as enabled if any .lnk in the Startup folder resolves to this helper
            // executable, whatever the shortcut's file name.
            startup = LocalPath.FromSpecialFolder(Environment.SpecialFolder.Startup).Files.Where(IsHayateShortcut).Any();
            // The constructor blocks until the helper's check run exits, because GetIsRunning
            // waits for it.
            isRunning = GetIsRunning();
        }

        public int RepeatDelay
        {
            get
            {
                return config.RepeatDelay;
            }
            set
            {
                // Equal values return early, so a no-op assignment does not mark the settings as
                // modified.
                if (config.RepeatDelay == value)
                    return;
                config.RepeatDelay = value;
                IsModified = true;
            }
        }
        public int RepeatInterval
        {
            get
            {
                return config.RepeatInterval;
            }
            set
            {
                if (config.RepeatInterval == value)
                    return;
                config.RepeatInterval = value;
                IsModified = true;
            }
        }
        public bool Startup
        {
            get
            {
                return startup;
            }
            set
            {
                if (startup == value)
                    return;
                startup = value;
                IsModified = true;
            }
        }

        public bool IsModified
        {
            get
            {
                return isModified;
            }
            private set
            {
                // Only real transitions raise the event, so many edits fire IsModifiedChanged
                // once, until Save resets the flag.
                if (isModified == value)
                    return;
                isModified = value;
                if (IsModifiedChanged != null)
                    IsModifiedChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler IsModifiedChanged;

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            private set
            {
                if (isRunning == value)
                    return;
                isRunning = value;
                if (IsRunningChanged != null)
                    IsRunningChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler IsRunningChanged;

        public void Run()
        {
            // Run(string) waits only until the helper is idle for input; the state is then checked
            // again with a second launch. Saving makes the shortcut arguments match what was
            // started.
            Run(config.ToCommandLine());
            IsRunning = GetIsRunning();
            Save();
        }

        public void Exit()
        {
            // IsRunning is set to false once the --exit run finishes, whatever that run's exit
            // code.
            RunAndWait("--exit");
            IsRunning = false;
        }

        public void Apply()
        {
            // The helper is restarted with the new settings only while it is marked running. Run
            // also saves, so in that case Save runs twice.
            if (isRunning)
                Run();
            Save();
        }

        private void Save()
        {
            // Each existing shortcut to the helper is removed first, under any name, so at most
            // one is recreated. ToArray finishes listing the folder before any deletion.
            var ss = LocalPath.FromSpecialFolder(Environment.SpecialFolder.Startup).Files.Where(IsHayateShortcut).ToArray();
            foreach (var s in ss)
                s.Delete();

            if (startup)
            {
                using (var sl = new ShellLink())
                {
                    // The shortcut passes the same command line that Run uses, so a launch at
                    // logon uses the saved settings.
                    sl.Path = exe;
                    sl.Arguments = config.ToCommandLine();
                    sl.SaveTo(GetStartupLinkPath());
                }
            }

            config.Save();

            IsModified = false;
        }

        private LocalPath GetStartupLinkPath()
        {
            var dir = LocalPath.FromSpecialFolder(Environment.SpecialFolder.Startup);
            // The candidates are Hayate.lnk, then Hayate-1.lnk through Hayate-99.lnk, and the
            // first that does not exist is returned. For example, if Hayate.lnk and Hayate-1.lnk
            // exist, the result is Hayate-2.lnk. When all 100 names are taken, the method throws.
            for (var i = 0; i < 100; i++)
            {
                var p = dir["Hayate"];
                if (i != 0)
                    p += string.Format("-{0}", i);
                p += ".lnk";
                if (!p.IsExists)
                    return p;
            }
            throw new Exception("ショートカットファイル名を決定できませんでした。");
        }

        private bool GetIsRunning()
        {
            // Exit code 1 means running; any other code counts as not running.
            return RunAndWait("--check-running") == 1;
        }
        private bool IsHayateShortcut(LocalPath value)
        {
            // The lower-cased extension check skips files that are not shortcuts before they are
            // loaded as shell links.
            if (value.Extension.ToLower() != ".lnk")
                return false;

            using (var sl = ShellLink.LoadFrom(value))
                return sl.ExpandedPath == exe;
        }

        private int RunAndWait(string args)
        {
            using (var p = new Process())
            {
                p.StartInfo.FileName = exe;
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = false;
                p.Start();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        private void Run(string args)
        {
            using (var p = new Process())
            {
                p.StartInfo.FileName = exe;
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = false;
                p.Start();
                // The handle is released once the helper is idle for input; the helper keeps
                // running and its exit is not awaited.
                p.WaitForInputIdle();
            }
        }
    }
}
