using Sybefen.ProductSDK.ViewModel;
using System.Windows;

namespace Sybefen.ProductSDK.View
{
    /// <summary>
    /// Hosts the product's publish control; Publish writes the project through its publisher.
    /// </summary>
    public partial class PublishDialog : Window
    {
        PublishDialogViewModel _Model;

        public PublishDialog(PublishDialogViewModel model)
        {
            InitializeComponent();
            _Model = model;
            DataContext = model;
        }

        private void Publish_Click(object sender, RoutedEventArgs e)
        {
            _Model.PublishModel.Publish(null);
            Close();
        }
    }
}
