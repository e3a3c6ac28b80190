/*
 * View model behind Brando publishing. Its constructor queues one task that copies the
 * DatabaseInfo connection values into Gears.Globals, initializes the shared DB and loads the names
 * of non-deleted channels in name order. The same task then reads the project's graphics into a
 * Channel whose L3 list becomes Snipes. Values for the bound properties are applied through
 * InvokeAction. Publish repeats the connection setup and runs Brando.UpdateNamedSnipes on the same
 * shared Globals.db.
 */
using Sybefen.ProductSDK;
using Gears;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System;
using System.Linq;
using System.Windows.Input;

namespace Sybefen.Brando.ViewModel
{
    class ProjectPublishModel : ModelBase, IPublisher
    {
        #region Members

        object queryLock = new object();

        ObservableCollection<string> _Channels;
        string _SelectedChannel;
        ObservableCollection<L3> _Snipes;
        Channel _Channel;
        DatabaseInfo _DatabaseInfo;
        string _QueryText;

        #endregion

        public ProjectPublishModel(DatabaseInfo info, IProductManager manager, GraphicSDK.IProject project, string filename, string format)
        {
            Manager = manager;
            Project = project;
            DatabaseInfo = info;


            // Both the database setup and the project reading run inside this queued task.
            QueueTask(() =>
            {
                // moved this here because the Brando class accesses the database
                Gears.Globals.MySQLServer = DatabaseInfo.Server;
                Gears.Globals.MySQLPort = DatabaseInfo.Port.ToString();
                Gears.Globals.DatabaseName = DatabaseInfo.Database;
                Gears.Globals.MySQLUserid = DatabaseInfo.User;
                Gears.Globals.MySQLPassword = DatabaseInfo.Password;
                // Must follow the assignments above, because Init builds the connection string
                // from these Globals values.
                Gears.Globals.db.Init();

                //Get the list of available channels
                if (Gears.Globals.db.Connect())
                {
                    try
                    {
                        //first grab the available channels
                        Gears.Globals.db.m_dbCommand.CommandText = "SELECT name FROM channel WHERE deleted = 0 ORDER BY name";

                        Gears.Globals.db.m_adapter.SelectCommand = Gears.Globals.db.m_dbCommand;
                        //This clears the list of results, we are going to use it later too
                        Gears.Globals.db.m_ds.Clear();
                        Gears.Globals.db.m_adapter.Fill(Gears.Globals.db.m_ds);

                        //Clear the channels
                        Gears.Globals.Channels.Clear();

                        // One entry per row of the name column; Globals.Channels was cleared
                        // above, so it is rebuilt rather than appended to.
                        for (int i = 0; i < Gears.Globals.db.m_ds.Tables[0].Rows.Count; i++)
                        {
                            Gears.Globals.Channels.Add(Gears.Globals.db.m_ds.Tables[0].Rows[i]["name"].ToString());
                        }


                    }
                    catch (Exception ex)
                    {
                        BLSoft.ErrorLog.Log(ex.Message);
                    }
                    // Runs whether or not the query failed; a failure is only logged, leaving
                    // Globals.Channels with whatever was added before it.
                    Gears.Globals.db.Disconnect();

                    InvokeAction(() =>
                    {
                        Channels = new ObservableCollection<string>(Gears.Globals.Channels);
                        // The first channel in name order, or null when there are none.
                        SelectedChannel = Channels.FirstOrDefault();
                    });
                }
                // Runs even when Connect failed, because reading the project needs no database;
                // Publish later uses this Brando.
                Brando = new Gears.Brando(Project);
                Channel = Brando.ReadNamedSnipes();

                // Copies the L3 list into a new collection, so Channel.L3Scenes and Snipes hold
                // the same L3 objects.
                InvokeAction(() => { Snipes = new ObservableCollection<L3>(Channel.L3Scenes); });
            });

            QueueTask(() => { });
        }

        #region

        public ICommand UpdateCommand { get; set; }

        #endregion

        #region Properties

        public IProductManager Manager { get; private set; }

        public GraphicSDK.IProject Project { get; private set; }

        public Gears.Brando Brando { get; private set; }

        public ObservableCollection<string> Channels
        {
            get
            {
                return _Channels;
            }
            set
            {
                _Channels = value;
                NotifyPropertyChanged("Channels");
            }
        }

        public string SelectedChannel
        {
            get
            {
                return _SelectedChannel;
            }
            set
            {
                _SelectedChannel = value;
                NotifyPropertyChanged("SelectedChannel");
            }
        }

        public ObservableCollection<L3> Snipes
        {
            get
            {
                return _Snipes;
            }
            set
            {
                _Snipes = value;
                NotifyPropertyChanged("Snipes");
            }
        }


        public Gears.Channel Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                _Channel = value;
                // Set from the queued task, so the change notice is raised through InvokeAction,
                // unlike the other setters.
                InvokeAction(() => { NotifyPropertyChanged("Channel"); });
            }
        }


        public DatabaseInfo DatabaseInfo
        {
            get
            {
                return _DatabaseInfo;
            }
            set
            {
                _DatabaseInfo = value;
                NotifyPropertyChanged("DatabaseInfo");
            }
        }
        public string QueryText
        {
            get
            {
                return _QueryText;
            }
            set
            {
                _QueryText = value;
                NotifyPropertyChanged("QueryText");
            }
        }
        #endregion

        private void ParseProject(GraphicSDK.IProject project)
        {

        }

        public bool Publish(DatabaseInfo info)
        {
            // A null argument falls back to the DatabaseInfo given to the constructor.
            if (info == null)
                info = DatabaseInfo;
            Gears.Globals.MySQLServer = info.Server;
            Gears.Globals.MySQLPort = info.Port.ToString();
            Gears.Globals.DatabaseName = info.Database;
            Gears.Globals.MySQLUserid = info.User;
            Gears.Globals.MySQLPassword = info.Password;
            // Init replaces the shared connection, so it has to happen before UpdateNamedSnipes
            // opens it.
            Gears.Globals.db.Init();

            using (RMUtility.Logger log = new RMUtility.Logger("Brando.Publish"))
            {
                // The logger's scope spans the whole sync; UpdateNamedSnipes logs and rolls back
                // its own failures instead of throwing.
                Brando.UpdateNamedSnipes();
            }
            return false;
        }

        public void RefreshProject()
        {
        }
    }


}
