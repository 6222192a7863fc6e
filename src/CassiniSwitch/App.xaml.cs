/*
 * Starts the WPF application on an STA thread, creates the main window, binds a MainViewModel to
 * it as DataContext before showing it, so bindings resolve on first display.
 */
namespace CassiniSwitch
{
    using System;
    using System.Windows;
    using CassiniSwitch.View;
    using CassiniSwitch.ViewModel;

    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            MainWindow view = new MainWindow();
            MainViewModel vm = new MainViewModel(view);
            view.DataContext = vm;
            view.Show();
        }
    }
}
