/*
 * Settings window that owns one HayateApp and shows its running and unsaved-change state. Button
 * handlers first push pending binding values into that object, then start, stop or apply. The
 * object's change events refresh the button caption and the status texts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FrozenLib.Wpf;
using FrozenLib.Wpf.Dialogs;

namespace Hayate
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // The event handlers are attached before any state change can occur. The HayateApp
            // constructor already launches the helper once to check whether it is running.
            App = new HayateApp();
            App.IsRunningChanged += new EventHandler(App_IsRunningChanged);
            App.IsModifiedChanged += new EventHandler(App_IsModifiedChanged);
            InitializeComponent();
            Loaded += new RoutedEventHandler(this_Loaded);

            AboutDialogHelper a = new AboutDialogHelper();
            Title = string.Format("{0} {1} 設定", a.Name, a.Version);
        }

        public HayateApp App { get; set; }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            // The texts are set here on load, because the change events fire only on later
            // transitions.
            UpdateRunButton();
            UpdateModifiedTextBlock();
            repeatDelay_TextBox.Focus();
        }

        private void run_button_Click(object sender, RoutedEventArgs e)
        {
            // This commits values still pending in the bound input controls, so a value typed
            // without leaving the field is also used.
            this.UpdateBindingSource();

            // A single button toggles between starting and stopping, based on the last known
            // running state.
            if (App.IsRunning)
                App.Exit();
            else
                App.Run();
        }

        private void apply_button_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateBindingSource();
            App.Apply();
        }

        private void close_button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void App_IsRunningChanged(object sender, EventArgs e)
        {
            UpdateRunButton();
        }

        private void App_IsModifiedChanged(object sender, EventArgs e)
        {
            UpdateModifiedTextBlock();
        }

        private void UpdateRunButton()
        {
            if (App.IsRunning)
            {
                run_button.Content = "停止";
                status_TextBlock.Text = "実行中";
            }
            else
            {
                run_button.Content = "起動";
                status_TextBlock.Text = "停止";
            }
        }

        private void UpdateModifiedTextBlock()
        {
            modified_TextBlock.Text = App.IsModified ? "（変更未保存）" : "";
        }
    }
}
