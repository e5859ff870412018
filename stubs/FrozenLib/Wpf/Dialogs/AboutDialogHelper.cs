// Stand-in for the maker's FrozenLib library (FrozenLib.Wpf.Dialogs.AboutDialogHelper): what an
// about dialog shows of the running program.
using System.Reflection;

namespace FrozenLib.Wpf.Dialogs
{
    public class AboutDialogHelper
    {
        private readonly Assembly assembly = Assembly.GetEntryAssembly();

        public string Name
        {
            get
            {
                return assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            }
        }

        public string Version
        {
            get
            {
                return assembly.GetName().Version.ToString();
            }
        }
    }
}
