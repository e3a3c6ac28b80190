namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for TimelineWindow.xaml. MainWindow shows it modeless and reuses its
	/// view model.
	/// </summary>
	public partial class TimelineWindow : Telerik.Windows.Controls.RadWindow
	{
		public TimelineWindow()
		{
			InitializeComponent();
		}
	}
}
