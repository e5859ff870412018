/*
 * Tests HayateApp and HayateConfig against the helper exe that sits beside the test assembly,
 * judging each result by what the helper reports about itself with --check-running and by the
 * files left in the config folder. xUnit builds a new instance for each test, so every test gets
 * its own temporary home folder and counters that start at zero. Dispose stops any helper the test
 * left running and deletes that folder. Because all tests share one helper process name, they must
 * not run in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FrozenLib.IO;
using FrozenLib.Windows.Shell;
using Xunit;

namespace Hayate.Tests
{
    /// <summary>
    /// One class, so one collection: the tests share the helper and the environment.
    /// </summary>
    public class HayateTests : IDisposable
    {
        /// <summary>
        /// The helper must be copied next to the test assembly; every test that runs or exits
        /// Hayate depends on it.
        /// </summary>
        private static readonly string helper = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hayate.x86-64.exe");
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private int runningChanged;
        private int modifiedChanged;

        public HayateTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        public void Dispose()
        {
            // This runs before the delete so that a helper started by the test does not outlive
            // it.
            Helper("--exit");
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Runs the helper and gives back the lines it printed.
        /// </summary>
        private static string[] Helper(string args)
        {
            using (var p = new Process())
            {
                p.StartInfo.FileName = helper;
                p.StartInfo.Arguments = args;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();
                // The output is read to its end before WaitForExit, so a full output pipe cannot
                // block the child. RemoveEmptyEntries drops the empty piece that follows the final
                // newline.
                var lines = p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                p.WaitForExit();
                return lines;
            }
        }

        /// <summary>
        /// The switches of each running helper; a helper just started may still be ending the one
        /// it replaces, so this waits a little for that.
        /// </summary>
        private static string[] Running()
        {
            var running = Helper("--check-running");
            // This polls at most 50 times at 100 ms each, about 5 seconds, and only while two or
            // more helpers show. It returns as soon as one or none remain.
            for (var i = 0; i < 50 && running.Length > 1; i++)
            {
                Thread.Sleep(100);
                running = Helper("--check-running");
            }
            return running;
        }

        private static ShellLink[] StartupLinks()
        {
            return LocalPath.FromSpecialFolder(Environment.SpecialFolder.Startup).Files.Select(f => ShellLink.LoadFrom(f)).ToArray();
        }

        /// <summary>
        /// Created as MainWindow creates it.
        /// </summary>
        private HayateApp NewApp()
        {
            var app = new HayateApp();
            app.IsRunningChanged += (s, e) => runningChanged++;
            app.IsModifiedChanged += (s, e) => modifiedChanged++;
            return app;
        }

        [Fact]
        public void Config_LoadGivesDefaultsThenWhatWasSaved()
        {
            var config = HayateConfig.Load();
            // A fresh config gives a delay of 0 and an interval of 20.
            Assert.Equal("--run --repeat-delay=0 --repeat-interval=20", config.ToCommandLine());

            config.RepeatDelay = 250;
            config.RepeatInterval = 30;
            config.Save();

            var loaded = HayateConfig.Load();
            Assert.Equal(250, loaded.RepeatDelay);
            Assert.Equal(30, loaded.RepeatInterval);
        }

        [Fact]
        public void Run_StartsHelperWithValuesAndSavesThem()
        {
            var app = NewApp();
            app.RepeatDelay = 250;
            app.RepeatInterval = 30;
            app.Run();

            Assert.True(app.IsRunning);
            // The counter reads 1 because only Run changed IsRunning. Saving the values also
            // clears IsModified.
            Assert.Equal(1, runningChanged);
            Assert.False(app.IsModified);
            Assert.Equal(new[] { "--run --repeat-delay=250 --repeat-interval=30" }, Running());
            // A second app must pick up both the running helper and the saved values, as a newly
            // opened window would.
            var again = NewApp();
            Assert.True(again.IsRunning);
            Assert.Equal(250, again.RepeatDelay);
            Assert.Equal(30, again.RepeatInterval);
        }

        [Fact]
        public void Exit_EndsHelper()
        {
            var app = NewApp();
            app.Run();
            app.Exit();

            Assert.False(app.IsRunning);
            // The counter reads 2 because Run and Exit each raised the event once.
            Assert.Equal(2, runningChanged);
            Assert.Empty(Running());
        }

        [Fact]
        public void Apply_RestartsRunningHelperAndOnlySavesWhenStopped()
        {
            var app = NewApp();
            app.Run();
            app.RepeatDelay = 500;
            // Apply on a running app restarts the helper, and the interval keeps its default of
            // 20.
            app.Apply();
            Assert.Equal(new[] { "--run --repeat-delay=500 --repeat-interval=20" }, Running());

            app.Exit();
            app.RepeatInterval = 40;
            // Apply while stopped saves the value, shown by a new app reading 40, but does not
            // start the helper.
            app.Apply();
            Assert.False(app.IsRunning);
            Assert.False(app.IsModified);
            Assert.Empty(Running());
            Assert.Equal(40, NewApp().RepeatInterval);
        }

        [Fact]
        public void Startup_KeepsOneShortcutToHelperAndLeavesOthers()
        {
            var startup = LocalPath.FromSpecialFolder(Environment.SpecialFolder.Startup);
            // Another program already owns Hayate.lnk, so Hayate has to choose a different name
            // without overwriting it.
            using (var other = new ShellLink { Path = "/bin/other", Arguments = "" })
                other.SaveTo(startup["Hayate.lnk"]);
            var app = NewApp();
            app.Startup = true;
            app.RepeatDelay = 300;
            app.Apply();
            Assert.True(NewApp().Startup);
            // A second Apply must reuse the same shortcut, which is why exactly two links appear
            // below.
            app.Apply();

            var link = ShellLink.LoadFrom(startup["Hayate-1.lnk"]);
            Assert.Equal(helper, link.Path);
            Assert.Equal("--run --repeat-delay=300 --repeat-interval=20", link.Arguments);
            Assert.Equal(new[] { "/bin/other", helper }, StartupLinks().Select(l => l.Path).OrderBy(p => p));

            app.Startup = false;
            app.Apply();
            // Turning Startup off removes only Hayate's own shortcut.
            Assert.Equal(new[] { "/bin/other" }, StartupLinks().Select(l => l.Path));
        }

        [Fact]
        public void IsModified_SetOnlyByChangedValues()
        {
            var app = NewApp();
            // These assignments match the defaults, so IsModified stays false.
            app.RepeatDelay = 0;
            app.RepeatInterval = 20;
            app.Startup = false;
            Assert.False(app.IsModified);

            app.RepeatInterval = 25;
            // Setting the same value twice raises IsModifiedChanged only once.
            app.RepeatInterval = 25;
            Assert.True(app.IsModified);
            Assert.Equal(1, modifiedChanged);
        }
    }
}
