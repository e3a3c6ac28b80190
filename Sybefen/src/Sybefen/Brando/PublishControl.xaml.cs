/*
 * Code-behind for the Brando publish control; outside the designer its background is set to null,
 * so the control paints no background of its own.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sybefen.ProductSDK;
using RMUtility.Collections;
using RMUtility.ViewModel;

namespace Sybefen.Brando
{
	/// <summary>
	/// Interaction logic for PublishControl.xaml
	/// </summary>
	public partial class PublishControl : UserControl
	{
		public PublishControl(IProductManager manager)
		{
			this.InitializeComponent();
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.Background = null;
            }
        }
	}
}
