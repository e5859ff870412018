/*
 * Holds the persisted repeat delay and interval and turns them into the helper's launch switches;
 * new defaults give "--run --repeat-delay=0 --repeat-interval=20".
 */
using System.Linq;
using System.Text;
using FrozenLib.IO;

namespace Hayate
{
    public class HayateConfig : AppConfigBase<HayateConfig>
    {
        public int RepeatDelay;
        public int RepeatInterval = 20;

        public string ToCommandLine()
        {
            var b = new StringBuilder();
            b.Append("--run ");
            b.AppendFormat("--repeat-delay={0} ", RepeatDelay);
            b.AppendFormat("--repeat-interval={0}", RepeatInterval);
            return b.ToString();
        }
    }
}
