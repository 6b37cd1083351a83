// Stand-in for Caliburn.Micro's PropertyChangedBase: the package is not served here.
namespace Caliburn.Micro
{
	using System;
	using System.ComponentModel;
	using System.Linq.Expressions;

	public class PropertyChangedBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
		{
			var name = ((MemberExpression)property.Body).Member.Name;
			// Raised on the caller's thread; Caliburn uses the UI thread.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
