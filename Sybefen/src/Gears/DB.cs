/*
 * Wraps one MySQL connection with a single reusable command, data adapter and DataSet that all
 * callers share through Globals.db. Init must run before Connect, because it builds the connection
 * string from the Globals settings and binds the command to the new connection. Connect and
 * Disconnect log failures and report them as false instead of throwing.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace Gears
{
    public class DB
    {
        public MySqlConnection m_dbConn;
        public MySqlCommand m_dbCommand;
        public MySqlDataAdapter m_adapter; 
        public DataSet m_ds;

        /// <summary>
        /// Created and added to m_dbCommand by UpdateNamedSnipes on first use, then kept for later
        /// calls.
        /// </summary>
        public MySqlParameter m_thumbnail;

        public DB()
        {
            // Has no connection string yet; Init replaces it.
            m_dbConn = new MySqlConnection();
            m_adapter = new MySqlDataAdapter();
            m_dbCommand = new MySqlCommand();
            m_dbCommand.CommandType = CommandType.Text;
            m_ds = new DataSet();
        }

        /// <summary>
        /// Initialize the connection to the DATABASE
        /// </summary>
        public void Init()
        {
            // Allows 30 seconds to open the connection and 60 seconds by default for each command,
            // and sets the character set to utf8.
            string sConn = string.Format("data source={0};user id={1};password={2};database={3};port={4};Connect Timeout=30;Default Command Timeout=60;CharSet=utf8",
                Globals.MySQLServer, Globals.MySQLUserid, Globals.MySQLPassword, Globals.DatabaseName, Globals.MySQLPort);

            m_dbConn = new MySqlConnection(sConn);

            m_dbCommand.CommandType = CommandType.Text;
            m_dbCommand.Connection = m_dbConn;
        }

        /// <summary>
        /// Open the DATABASE connection.
        /// </summary>
        /// <returns>whether or not the state is open</returns>
        public bool Connect()
        {
            try
            {
                // An already open connection is left as is and still reports true.
                if (m_dbConn.State != ConnectionState.Open)
                {
                    m_dbConn.Open();
                }
            }
            catch (Exception ex)
            {
		        BLSoft.ErrorLog.Log("Error connecting to the database: " +ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Close the DATABASE connection.
        /// </summary>
        /// <returns>whether or not it closed successfully</returns>
        public bool Disconnect()
        {
            try
            {
                m_dbConn.Close();
            }
            catch (Exception ex)
            {
                BLSoft.ErrorLog.Log("Error disconnecting to the database: " +ex.Message);
                return false;
            }
            return true;
        }
    }

}
