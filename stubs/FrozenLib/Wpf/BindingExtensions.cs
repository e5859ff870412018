// Stand-in for the maker's FrozenLib library (FrozenLib.Wpf): binding helpers.
using System.Windows;
using System.Windows.Data;

namespace FrozenLib.Wpf
{
    public static class BindingExtensions
    {
        /// <summary>
        /// Pushes each pending binding value of the element and of everything in its logical tree
        /// to its source.
        /// </summary>
        public static void UpdateBindingSource(this DependencyObject element)
        {
            var values = element.GetLocalValueEnumerator();
            while (values.MoveNext())
            {
                var b = BindingOperations.GetBindingExpressionBase(element, values.Current.Property);
                if (b != null)
                    b.UpdateSource();
            }
            foreach (var child in LogicalTreeHelper.GetChildren(element))
            {
                var d = child as DependencyObject;
                if (d != null)
                    d.UpdateBindingSource();
            }
        }
    }
}
