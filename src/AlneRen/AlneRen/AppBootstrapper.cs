/*
 * Starts Caliburn.Micro when constructed and, at application startup, shows MainViewModel's view
 * as the root window.
 */
namespace AlneRen
{
	using System.Windows;
	using Caliburn.Micro;
	using AlneRen.ViewModels;

	public class AppBootstrapper : BootstrapperBase
	{
		public AppBootstrapper()
		{
			this.Initialize();
		}

		protected override void OnStartup(object sender, StartupEventArgs e)
		{
			this.DisplayRootViewFor<MainViewModel>();
		}
	}
}
