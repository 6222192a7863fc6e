namespace CassiniSwitch.View
{
    using System.Windows;

    /// <summary>
    /// The main window. Everything it shows is bound to MainViewModel.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
