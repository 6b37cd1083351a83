/*
 * Tests MainViewModel's gateway search by opening TCP listeners on port 8883 at addresses in the
 * host's own subnet, running the search and waiting until SearchIsVisible turns true again. The
 * tests then check the found list, the selection and whether Open is enabled. The two cancel tests
 * press search a second time, once from the BusyIsVisible handler and once right after the first
 * press, and expect an empty result.
 */
namespace AlneRen.Tests
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using AlneRen.ViewModels;
	using Xunit;

	// SearchGateways scans the host's /24: run these only in a network namespace that holds nothing but loopback (see README).
	public class MainViewModelTests
	{
		private static string OnLocalNetwork(MainViewModel model, int last)
		{
			var address = model.GetLocalIPAddress();
			return address.Substring(0, address.LastIndexOf('.') + 1) + last;
		}

		private static TcpListener Listen(string address)
		{
			var listener = new TcpListener(IPAddress.Parse(address), 8883);
			listener.Start();
			return listener;
		}

		private static void SearchAndWait(MainViewModel model, int presses = 1)
		{
			var done = new ManualResetEventSlim();
			// The handler is attached before any press so that a search that finishes quickly is
			// not missed.
			model.PropertyChanged += (o, e) =>
			{
				if (e.PropertyName == "SearchIsVisible" && model.SearchIsVisible)
					done.Set();
			};
			for (int i = 0; i < presses; i++)
				model.SearchGateways();
			// The test fails if SearchIsVisible has not turned true within 60 seconds.
			Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
		}

		[Fact]
		public void SearchListsEachAddressThatAccepts()
		{
			var model = new MainViewModel();
			var addresses = new[] { OnLocalNetwork(model, 100), OnLocalNetwork(model, 200) };
			var first = Listen(addresses[0]);
			var second = Listen(addresses[1]);
			try
			{
				// A stale entry selected at 0 enables Open, so the asserts after the search show
				// that the list is replaced and the selection is reset to -1.
				model.FoundGateways.Add("stale");
				model.SelectedIP = 0;
				Assert.True(model.OpenEnabled);

				SearchAndWait(model);

				Assert.Equal(addresses, model.FoundGateways);
				Assert.Equal(-1, model.SelectedIP);
				Assert.False(model.OpenEnabled);
				model.SelectedIP = 1;
				Assert.True(model.OpenEnabled);
			}
			finally
			{
				first.Stop();
				second.Stop();
			}
		}

		[Fact]
		public void SecondPressWhileSearchingCancels()
		{
			var model = new MainViewModel();
			var listener = Listen(OnLocalNetwork(model, 100));
			try
			{
				model.PropertyChanged += (o, e) =>
				{
					if (e.PropertyName == "BusyIsVisible" && model.BusyIsVisible)
						model.SearchGateways();
				};
				SearchAndWait(model);
				Assert.Empty(model.FoundGateways);
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void SecondPressBeforeSearchStartsCancels()
		{
			var model = new MainViewModel();
			var listener = Listen(OnLocalNetwork(model, 200));
			try
			{
				SearchAndWait(model, 2);
				Assert.Empty(model.FoundGateways);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
