/*
 * Process-wide static settings: the MySQL connection values that DB.Init reads, the single shared
 * DB instance, project server settings, the channel name list and folder paths.
 * ProjectPublishModel overwrites the MySQL values from its DatabaseInfo before each Init.
 */
using System.Collections.Generic;
using RMUtility;
using RMUtility.Xpression;

namespace Gears
{
    public class Globals
    {
        // database info
        public static string MySQLServer = "127.0.0.1";
        public static string MySQLUserid = "Updater";
        public static string MySQLPassword = "<mysql-password>";
        public static string MySQLPort = "3306";
        public static string DatabaseName = "brando";
        /// <summary>
        /// One instance, including its command and parameters, shared by every database user in the
        /// program.
        /// </summary>
        public static DB db = new DB();

        // project server info
        public static string ProjectServer = "127.0.0.1";
        public static string ProjectServerUserid = "admin";
        public static string ProjectServerPassword = "<project-server-password>";
        public static string ProjectServerPort = "8181";
        public static bool UseProjectServer = false;

        // channels
        public static List<string> Channels = new List<string>();

        // brando paths
        public static string xprPath = @"d:\brando";
        public static string xprSharedPath = @"d:\brando\shared";
        public static string logosPath = @"d:\brando\logos";
        public static string namedSnipesPath = @"d:\brando\named snipes";
        public static string lastChannel = string.Empty;
    }
}
