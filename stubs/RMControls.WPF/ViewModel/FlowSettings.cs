// Stand-in for RMControls.WPF.ViewModel.FlowSettings (outside library, not available here): the
// connection to the publish database, saved inside the editor's settings file. Written from its
// callers in this repository.
using System;
using System.Xml.Serialization;

namespace RMControls.WPF.ViewModel
{
    /// <summary>
    /// Server, port, database, user and password of the database that publishing writes to.
    /// Stored as XML attributes.
    /// </summary>
    [Serializable]
    public class FlowSettings
    {
        [XmlAttribute("Server")]
        public String Server { get; set; }

        [XmlAttribute("Port")]
        public Int32 Port { get; set; }

        [XmlAttribute("Database")]
        public String Database { get; set; }

        [XmlAttribute("User")]
        public String User { get; set; }

        [XmlAttribute("Password")]
        public String Password { get; set; }

        /// <summary>
        /// XmlSerializer runs this constructor first, so any attribute missing from the file keeps
        /// the default set here: the database on this machine.
        /// </summary>
        public FlowSettings()
        {
            Server = "localhost";
            Port = 3306;
            Database = "brando";
            User = "Updater";
            Password = String.Empty;
        }

        public FlowSettings(FlowSettings source)
        {
            Apply(source);
        }

        public void Apply(FlowSettings source)
        {
            Server = source.Server;
            Port = source.Port;
            Database = source.Database;
            User = source.User;
            Password = source.Password;
        }
    }
}
