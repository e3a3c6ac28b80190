using Sybefen.GraphicSDK;
using System.Windows.Controls;

namespace Sybefen.ProductSDK
{
    /// <summary>
    /// A product plug-in as the host sees it: its name, its publish control, and the publisher
    /// that writes a project to the product's database.
    /// </summary>
    public interface IProductManager
    {
        string ProductName { get; }

        UserControl GetPublishControl();

        IPublisher CreatePublisher(DatabaseInfo info, IProject project, string filename, string format);
    }
}
