/*
 * Scans the local subnet for hosts that accept TCP connections on port 8883 and lists them so one
 * can be selected and opened in a browser. SearchGateways toggles the scan: the first call starts
 * a BackgroundWorker that takes the first three octets from GetLocalIPAddress and tries each last
 * octet in turn. A call made while the scan runs asks it to cancel. The completion handler
 * restores the visibility flags and discards the worker, so the next call builds a new one.
 */
namespace AlneRen.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Net;
	using System.Net.Sockets;
	using System.Windows;

	using Caliburn.Micro;

	public class MainViewModel : PropertyChangedBase
	{
		#region Private Members
		private bool _workerRunning = false;
		private BackgroundWorker worker;
		private BindableCollection<string> _foundGateways;
		private bool _searchIsVisible;
		private bool _busyIsVisible;
		private int _selectedIP;
		private bool _openEnabled;
		private string _selectedIPString;
		#endregion Private Members

		#region Public Properties

		public BindableCollection<string> FoundGateways
		{
			get { return _foundGateways; }
			set
			{
				_foundGateways = value;
				NotifyOfPropertyChange(() => FoundGateways);
			}
		}

		public bool SearchIsVisible
		{
			get { return _searchIsVisible; }
			set
			{
				_searchIsVisible = value;
				NotifyOfPropertyChange(() => SearchIsVisible);
			}
		}

		public bool BusyIsVisible
		{
			get { return _busyIsVisible; }
			set
			{
				_busyIsVisible = value;
				NotifyOfPropertyChange(() => BusyIsVisible);
			}
		}

		public int SelectedIP
		{
			get
			{
				return _selectedIP;
			}
			set
			{
				_selectedIP = value;
				NotifyOfPropertyChange(() => SelectedIP);
				// Any real selection enables Open, but setting -1 leaves OpenEnabled alone, so
				// code that clears the selection also sets OpenEnabled to false itself.
				if (_selectedIP != -1)
					OpenEnabled = true;
			}
		}

		public bool OpenEnabled
		{
			get { return _openEnabled; }
			set
			{
				_openEnabled = value;
				NotifyOfPropertyChange(() => OpenEnabled);
			}
		}
		public string SelectedIPString
		{
			get { return _selectedIPString; }
			set 
			{ 
				_selectedIPString = value;
				NotifyOfPropertyChange(() => SelectedIPString);
			}
		}
		#endregion Public Properties

		#region Constructors
		public MainViewModel()
		{
			FoundGateways = new BindableCollection<string>();
			BusyIsVisible = false;
			SearchIsVisible = true;
			SelectedIP = -1;
			OpenEnabled = false;
		}
		#endregion Constructors

		#region Methods
		public void SearchGateways()
		{
			if (worker == null)
			{
				worker = new BackgroundWorker();
				worker.WorkerSupportsCancellation = true;
				worker.WorkerReportsProgress = true;
			}

			if (!_workerRunning)
			{
				_workerRunning = true;
				// Handlers are attached once per worker instance, and completion nulls the worker,
				// so no search runs a handler twice.
				worker.DoWork += (o, ea) =>
				{
					SearchIsVisible = false;
					BusyIsVisible = true;
					FoundGateways.Clear();
					SelectedIP = -1;
					OpenEnabled = false;

					// Get local IP address
					string localIPAddress = GetLocalIPAddress();

					// Split IP to get base
					string[] ips = localIPAddress.Split('.');

					// Build IP prefix
					string ipPrefix = ips[0] + "." + ips[1] + "." + ips[2] + ".";

					// Add last number to prefix to complete ip address
					string ipToCheck = ipPrefix;
					for (int i = 0; i <= 255; i++)
					{
						ipToCheck += i;
						worker.ReportProgress(i);
						if (worker.CancellationPending)
						{
							ea.Cancel = true;
							return;
						}

						using (var client = new TcpClient())
						{
							var ip = IPAddress.Parse(ipToCheck);
							var connectResult = client.BeginConnect(ip, 8883, null, null);
							// Set timeout to 75 milliseconds
							using (connectResult.AsyncWaitHandle)
							{
								// Only a connect that finishes within 75 ms reaches EndConnect,
								// and a refused connection throws there, so that host is skipped
								// without being listed.
								if (connectResult.AsyncWaitHandle.WaitOne(75, false))
								{
									try
									{
										client.EndConnect(connectResult);
										FoundGateways.Add(ipToCheck);
									}
									catch
									{
									}
								}
							}
							// Reset to the bare prefix so the next pass appends only its own
							// octet.
							ipToCheck = ipPrefix;
						}
					}
				};

				worker.RunWorkerCompleted += (o, ea) =>
				{
					SearchIsVisible = true;
					BusyIsVisible = false;
					worker = null;
					_workerRunning = false;
				};

				worker.RunWorkerAsync();
			}
			else
				worker.CancelAsync();
		}

		public void OpenInBrowser()
		{
			System.Diagnostics.Process.Start("http://" + SelectedIPString);
		}

		public string GetLocalIPAddress()
		{
			IPHostEntry host;
			host = Dns.GetHostEntry(Dns.GetHostName());
			// The first IPv4 entry wins and IPv6 entries are skipped; with no IPv4 entry, the scan
			// stops with an exception.
			foreach (IPAddress ip in host.AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					return ip.ToString();
				}
			}
			throw new Exception("Local IP Address Not Found!");
		}

		#endregion Methods
	}
}
