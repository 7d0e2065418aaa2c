using System.Windows;

namespace ProfilingWorkbanch {
  /// <summary>Interaction logic for MainWindow.xaml</summary>
  public partial class MainWindow : Window {
    public MainWindow() {
      InitializeComponent();
      // The view model fills SimpleModelCollection on a pool thread, so the grid starts empty.
      this.DataContext = new MainViewModel();
    }
  }
}
