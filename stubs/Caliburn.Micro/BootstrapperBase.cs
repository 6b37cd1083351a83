// Stand-in for Caliburn.Micro's BootstrapperBase: the package is not served here.
// It shows the view found by Caliburn's naming rule and binds each named button to the view model's method of that name.
namespace Caliburn.Micro
{
	using System;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;

	public class BootstrapperBase
	{
		protected void Initialize()
		{
			Application.Current.Startup += this.OnStartup;
		}

		protected virtual void OnStartup(object sender, StartupEventArgs e)
		{
		}

		protected void DisplayRootViewFor<TViewModel>()
		{
			var viewModel = Activator.CreateInstance<TViewModel>();
			var name = typeof(TViewModel).FullName.Replace(".ViewModels.", ".Views.");
			if (name.EndsWith("Model"))
				name = name.Substring(0, name.Length - "Model".Length);
			var view = (Window)Activator.CreateInstance(typeof(TViewModel).Assembly.GetType(name, true));
			view.DataContext = viewModel;
			foreach (var method in typeof(TViewModel).GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				var button = view.FindName(method.Name) as Button;
				// Unlike Caliburn, no Can-prefixed guard property enables the button here.
				if (button != null && method.GetParameters().Length == 0)
					button.Click += (sender, e) => method.Invoke(viewModel, null);
			}
			view.Show();
		}
	}
}
