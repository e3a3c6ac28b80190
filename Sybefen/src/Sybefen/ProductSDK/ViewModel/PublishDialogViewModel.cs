using RMControls.WPF.ViewModel;
using Sybefen.GraphicSDK;
using System.Windows.Controls;

namespace Sybefen.ProductSDK.ViewModel
{
    /// <summary>
    /// The publish dialog's data: the product's publish control and the publisher, created through
    /// the product manager for the project and the database that the flow settings name.
    /// </summary>
    public class PublishDialogViewModel
    {
        IPublisher _PublishModel;

        public PublishDialogViewModel(IProject project, string filename, string format, FlowSettings flowSettings)
        {
            Project = project;
            Filename = filename;
            Format = format;
            DatabaseInfo = new DatabaseInfo
            {
                Server = flowSettings.Server,
                Port = flowSettings.Port,
                Database = flowSettings.Database,
                User = flowSettings.User,
                Password = flowSettings.Password
            };
        }

        public IProject Project { get; private set; }

        public string Filename { get; private set; }

        public string Format { get; private set; }

        public DatabaseInfo DatabaseInfo { get; private set; }

        public IProductManager ProductManager { get; set; }

        public UserControl PublishControl { get; set; }

        /// <summary>
        /// Created on first use, after the product manager has been set.
        /// </summary>
        public IPublisher PublishModel
        {
            get
            {
                if (_PublishModel == null)
                    _PublishModel = ProductManager.CreatePublisher(DatabaseInfo, Project, Filename, Format);
                return _PublishModel;
            }
        }
    }
}
