/*
 * Exposes a model list that a background task fills with generated mock items, then announces
 * through a property-change notification.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ProfilingWorkbanch {
  public sealed class MainViewModel : BindableBase {
    public IEnumerable<SimpleModel> SimpleModelCollection { get; set; }

    /// <summary>Конструктор представления данных</summary>
    public MainViewModel() {
      // Generation runs off the constructing thread, so the property stays null until the task
      // completes.
      Task.Factory.StartNew(() => {
        SimpleModelCollection = SimpleModel.GenerateMocks();
        Notify(nameof(SimpleModelCollection));
      });
    }
  }
}
