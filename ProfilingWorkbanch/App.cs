using ProfilingWorkbanch;
using System.Windows;
using System.Windows.Controls;
//
namespace ProfilingWorkbanch
{
	/// <summary>Точка входа в приложение.</summary>
	public partial class App : Application {
	}
}
