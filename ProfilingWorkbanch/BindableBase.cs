using System.Runtime.CompilerServices;
using System.Windows;

namespace ProfilingWorkbanch {
  /// <summary>Базовай класс для любого наблюдаемого свойства (*).<para>(*) <see cref="System.ComponentModel.INotifyPropertyChanged"/></para></summary>
  public abstract class BindableBase :
    System.ComponentModel.INotifyPropertyChanged {
    /// <inheritdoc/>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>Функция-прокси для отправки уведомлений об изменении данных классу используемому для наблюдения за данными.</summary>
    protected void Notify([CallerMemberName]string name = default(string)) {
      // Raising with no subscribers or a null name does nothing; the name comes from the calling
      // member unless one is passed, so nameof is needed when calling from outside a property.
      if (null == PropertyChanged || null == name) return;
      // Raised on whatever thread called Notify; WPF bindings marshal scalar property changes, so
      // a background raise still reaches the view.
      PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }

    /// <summary>Конструктор класса <see cref="BindableBase"/></summary>
    protected BindableBase() {
    }
  }
}
