/*
 * Dialog that checks for a newer release of the editor while it is being constructed and shows the
 * outcome through a bound Message model. When an update exists, the Update button opens the
 * installer link. Both buttons close the window with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BLSoft;
using Telerik.Windows.Controls;
using RMUtility.ViewModel;
using System.Diagnostics;

namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for CheckForUpdatesWindow.xaml
	/// </summary>
	public partial class CheckForUpdatesWindow : RadWindow
	{
		const string ProductName = "Graphic Editor";

		/// <summary>
		/// Bindable text holder whose setter raises a change notification, so text assigned after
		/// InitializeComponent still reaches the view.
		/// </summary>
		class Message : ModelBase
		{
			public Message(string text)
			{
				Text = text;
			}

			string _text;
			public string Text
			{
				get { return _text; }
				set 
				{ 
					_text = value;
					NotifyPropertyChanged("Text");
				}
			}
		}

		public CheckForUpdatesWindow()
		{
			var messageModel = new Message("Checking for updates...");
			DataContext = messageModel;
			InitializeComponent();

			string currentVersion = System.Windows.Application.ResourceAssembly.GetName().Version.ToString();
			// A false result is split in two. An empty current version means the product is not
			// registered. Any other value is treated as an available update, and only that branch
			// enables UpdateButton.
			if (CheckForUpdates.IsUpToDate(ProductName, currentVersion))
			{
				messageModel.Text = string.Format("{0} is up to date.", ProductName);
			}
			else if (CheckForUpdates.GetCurrentVersion(ProductName).Length == 0)
			{
				messageModel.Text = string.Format("{0} is not in the Check For Updates database.", ProductName);
			}
			else
			{
                messageModel.Text = string.Format("An update is available. Click Update to install.");
                UpdateButton.IsEnabled = true;
			}
		}

		private void Button_Click_Update(object sender, RoutedEventArgs e)
		{
            Process.Start(CheckForUpdates.GetInstallerURL(ProductName));
            DialogResult = true;
            Close();
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
		{
            DialogResult = true;
            Close();
		}
	}
}
