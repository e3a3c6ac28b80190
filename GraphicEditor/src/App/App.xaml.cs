/*
 * Allows one running copy of the app by using a named mutex and a named auto-reset event. The
 * first instance reads the port from saved settings and starts a Nancy host on localhost at that
 * port on a worker task. It then initializes CEF, starts a background thread that brings the main
 * window forward each time the event is signalled, and shows the window. Any later instance only
 * signals that event and shuts down.
 */
using GraphicEditor.App.View;
using GraphicEditor.App.ViewModel;
using Nancy.Hosting.Self;
using System;
using System.Windows;
using System.Windows.Threading;

namespace GraphicEditor.App
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private NancyHost _Host;
		private const string _SingleInstanceEventName = "{10BC6E0A-1012-45BD-B5E3-ED5E535D4B08}";
		private const string _SingleInstanceMutexName = "{4A6D2596-BEE8-42BB-AA56-5D82DD7A26C4}";
		private System.Threading.EventWaitHandle _EventWaitHandle;
		private System.Threading.Mutex _Mutex;

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			bool firstInstance;
			// firstInstance is true only when this call created the mutex. Keeping the mutex in a
			// field keeps it referenced while the app runs.
			_Mutex = new System.Threading.Mutex(true, _SingleInstanceMutexName, out firstInstance);
			_EventWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset, _SingleInstanceEventName);
			if (firstInstance)
			{
				// The web host listens on the port saved in the editor settings.
				ApplicationState.Port = Settings.LoadSettings().EditorSettings.Port;

				// Nancy
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					string siteAddress = string.Format("http://localhost:{0}/", ApplicationState.Port);
					_Host = new NancyHost(new Uri[1]
					{
							new Uri(siteAddress)
					});
					_Host.Start();
				});

				// CEF
				CefSharp.Cef.Initialize();

				// Interprocess Comms
				new System.Threading.Thread(() =>
				{
					while (_EventWaitHandle.WaitOne())
					{
						// The waiting thread is not the UI thread, so the window call is queued on
						// the dispatcher.
						Current.Dispatcher.BeginInvoke((Action)(() => ((MainWindow)Current.MainWindow).BringToForeground()));
					}
				})
				{ IsBackground = true }.Start();

				new MainWindow().Show();
			}
			else
			{
				_EventWaitHandle.Set();
				Shutdown();
			}
		}
	}
}
