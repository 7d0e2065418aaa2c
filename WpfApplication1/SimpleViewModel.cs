using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace WpfApplication1
{
    /// <summary>
    /// Raises PropertyChanged for Text only through the setter, since Notify takes the caller's
    /// member name.
    /// </summary>
    public sealed class SimpleViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify([CallerMemberName] string name = null)
        {
            if (PropertyChanged != null && name != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public SimpleViewModel()
        {
            // Starts the delayed update without blocking construction.
            Task.Factory.StartNew(OnAnotherThread);
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; Notify(); }
        }

        // Now you call code in another thread.
        private void OnAnotherThread()
        {
            // Blocks a thread-pool thread for three seconds before the property is set.
            Thread.Sleep(3000);

            // So here, the PropertyChanged event is fired from a different thread
            // than the one in which this class was created. In this case,
            // WPF does not check for cross-thread access. As you're updating
            // the variable in the same instance on the "Text" property, 
            // your binding engine happily accepts the notification and does
            // its work.

            Text = "HI";
        }

    }
}
