/*
 * Code-behind for the main window, which only loads its XAML markup.
 */
namespace AlneRen.Views
{
	using System.Windows;

	public partial class MainView : Window
	{
		public MainView()
		{
			this.InitializeComponent();
		}
	}
}
