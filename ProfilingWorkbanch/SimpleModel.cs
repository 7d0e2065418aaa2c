using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ProfilingWorkbanch {
  /// <summary>Пример данных для отображения в контроле.</summary>
  public sealed class SimpleModel : BindableBase {
    /// <summary>Название элемента</summary>
    string name;

    /// <summary>Значение элемента</summary>
    double value;

    /// <summary>Название элемента.</summary>
    public string Name { get { return name; } set { name = value; } }

    /// <summary>Значение элемента.</summary>
    public double Value { get { return value; } set { this.value = value; } }

    /// <summary>Сгенерировать макетные данные.</summary>
    /// <returns>Список с элементами <see cref="SimpleModel"/></returns>
    public static IEnumerable<SimpleModel> GenerateMocks() {
      // Seeding from the hash of the current time gives a different sequence each run.
      var dataFactory = new System.Random(System.DateTime.Now.GetHashCode());
      return Enumerable.Range(1, 1000)
        .Select(i => { Thread.SpinWait(dataFactory.Next(100000, 1000000));
          return new SimpleModel {
            Name = string.Format("ITEM #{0}", i), Value = dataFactory.NextDouble() * i
          }; }).ToArray(); }
  }
}
