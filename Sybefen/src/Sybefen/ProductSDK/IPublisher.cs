namespace Sybefen.ProductSDK
{
    /// <summary>
    /// Publishes a project to a product's database; a null DatabaseInfo means the one the
    /// publisher was created with.
    /// </summary>
    public interface IPublisher
    {
        bool Publish(DatabaseInfo info);

        void RefreshProject();
    }
}
