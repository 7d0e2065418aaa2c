using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace WpfApplication1
{
    /// <summary>
    /// Raises PropertyChanged only when Texts is replaced, not when items are added; the collection
    /// raises its own change events.
    /// </summary>
    public sealed class CrossThreadViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Stored so the background task can find the dispatcher of the thread that built this
        /// instance.
        /// </summary>
        private Thread creatingThread;

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify([CallerMemberName] string name = null)
        {
            if (PropertyChanged != null && name != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        public CrossThreadViewModel()
        {
            // Capture the thread that created this ViewModel. 
            // For the sake of simplicity this code assumes your script and ViewModel
            // classes are both created on the same (e.g. the UI) thread.
            creatingThread = Thread.CurrentThread;

            Texts = new ObservableCollection<string>();
            // Runs on a thread-pool thread, so the constructor returns at once and the list is
            // filled roughly three seconds later.
            Task.Factory.StartNew(OnAnotherThread);
        }

        private ObservableCollection<string> texts;
        public ObservableCollection<string> Texts
        {
            get { return texts; }
            set { texts = value; Notify(); }
        }

        // Now you call code in another thread.
        private void OnAnotherThread()
        {
            // Captured by the lambda below, so the value reaches the dispatcher thread unchanged.
            string text = "HI";
            Thread.Sleep(3000);

            // The collection was created on the UI thread, so changes to it are
            // marshalled back to that thread through its dispatcher.

            Dispatcher.FromThread(creatingThread).Invoke(() => { Texts.Add(text); });

        }

    }
}
