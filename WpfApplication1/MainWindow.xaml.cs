/*
 * Builds the main window and binds it to a CrossThreadViewModel created on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        
        }

        public MainWindow()
        {
            InitializeComponent();
            // Creating it here lets it capture the UI thread for its later dispatcher call.
            this.DataContext = new CrossThreadViewModel();
        }
    }
}
