namespace Sybefen.ProductSDK
{
    /// <summary>
    /// Where a publisher writes: the database server, its port, the database and the account.
    /// </summary>
    public class DatabaseInfo
    {
        public string Server { get; set; }

        public int Port { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        public string Password { get; set; }
    }
}
