// Stand-in for Caliburn.Micro's BindableCollection: the package is not served here.
// Changes made from another thread run on the context that created the collection, as a WPF list needs.
namespace Caliburn.Micro
{
	using System;
	using System.Collections.ObjectModel;
	using System.Threading;

	/// <summary>
	/// Removes and replacements aren't marshalled here, unlike Caliburn's.
	/// </summary>
	public class BindableCollection<T> : ObservableCollection<T>
	{
		private readonly SynchronizationContext context = SynchronizationContext.Current;

		protected override void InsertItem(int index, T item)
		{
			this.OnContext(() => base.InsertItem(index, item));
		}

		protected override void ClearItems()
		{
			this.OnContext(() => base.ClearItems());
		}

		private void OnContext(Action change)
		{
			if (this.context == null || this.context == SynchronizationContext.Current)
				change();
			else
				this.context.Send(state => change(), null);
		}
	}
}
