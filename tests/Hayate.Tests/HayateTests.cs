using System;
using System.IO;
using Xunit;

namespace Hayate.Tests
{
    public class HayateTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public HayateTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }

        [Fact]
        public void Config_LoadGivesDefaultsThenWhatWasSaved()
        {
            var config = HayateConfig.Load();
            Assert.Equal("--run --repeat-delay=0 --repeat-interval=20", config.ToCommandLine());

            config.RepeatDelay = 250;
            config.RepeatInterval = 30;
            config.Save();

            var loaded = HayateConfig.Load();
            Assert.Equal(250, loaded.RepeatDelay);
            Assert.Equal(30, loaded.RepeatInterval);
        }
    }
}
