/*
 * Turns a graphics project into in-memory scene lists and syncs its snipes into MySQL.
 * ReadProjects sorts each graphic into a scene list by the prefix of its lower-cased name, once
 * for each channel name it is given. ReadNamedSnipes treats every graphic of the constructor's
 * project as an L3 snipe. Both scan a graphic's objects the same way: names starting with "^"
 * become dynamic tags or raise the next-tags flag, and bare "now" or "next" names raise it too.
 * UpdateNamedSnipes writes the L3 list from ReadNamedSnipes into the snipe and snipe_tag tables in
 * one transaction, through the shared Globals.db command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Drawing;

using RMUtility;
using RMUtility.Xpression;
using RMUtility.LINQ;

using MySql.Data.MySqlClient;
using BLSoft;

namespace Gears
{
    /// <summary>
    /// Scene lists for one channel, filled by ReadProjects, or by ReadNamedSnipes, which fills only
    /// L3Scenes.
    /// </summary>
    public class Channel
    {
        /// <summary>
        /// False for the first name passed to ReadProjects and true for each later one; when true,
        /// every scene name and the rating get a "channel:" prefix.
        /// </summary>
        public bool shared;
        public string name;
        public List<Bug> bugScenes = new List<Bug>();
        public List<L3> L3Scenes = new List<L3>();
        public List<Next> nextScenes = new List<Next>();
        public List<Bumper> bumperScenes = new List<Bumper>();
        public List<Switcher> switcherScenes = new List<Switcher>();
        public List<Logos> dynamicLogos = new List<Logos>();
        /// <summary>
        /// Stays empty unless the project has a graphic named exactly "rating" in any case; then it
        /// is "Rating", or for example "East:Rating" for a shared channel named East.
        /// </summary>
        public string rating = string.Empty;
    }

    /// <summary>
    /// Entry for a graphic whose lower-cased name starts with "bug"; unlike the other scene kinds
    /// it also records a countdown object.
    /// </summary>
    public class Bug
    {
        public string name;
        public System.Drawing.Bitmap thumbnail = null;
        public bool hasNextTags = false;
        /// <summary>
        /// Set by an object named "countdown" or "^countdown" in any case; such an object is not
        /// also taken as a dynamic tag.
        /// </summary>
        public bool hasCountdown = false;
        /// <summary>
        /// One entry per "^name" object other than "^now…", "^next…" and "^channel", in object
        /// order, with duplicates kept.
        /// </summary>
        public List<DynamicTag> dynamicTags = new List<DynamicTag>();
        /// <summary>
        /// Starts true; for L3 snipes UpdateNamedSnipes sets it to false when a snipe row with the
        /// same scene name already exists, which switches tag handling from plain insert to
        /// reconcile.
        /// </summary>
        public bool inserted = true;
    }

    /// <summary>
    /// Entry for a graphic starting with "l3" or "snipe", or for any graphic in ReadNamedSnipes;
    /// the only kind UpdateNamedSnipes writes to the database.
    /// </summary>
    public class L3
    {
        public string name { get; set; }
        public System.Drawing.Bitmap thumbnail = null;
        public bool hasNextTags = false;
        /// <summary>
        /// Its Count is written to the snipe row's tagCount column.
        /// </summary>
        public List<DynamicTag> dynamicTags { get; set; } = new List<DynamicTag>();
        public bool inserted = true;
    }

    /// <summary>
    /// Entry for a graphic whose lower-cased name starts with "next" and matched none of the
    /// earlier prefixes.
    /// </summary>
    public class Next
    {
        public string name;
        public System.Drawing.Bitmap thumbnail = null;
        public bool hasNextTags = false;
        public List<DynamicTag> dynamicTags = new List<DynamicTag>();
        public bool inserted = true;
    }

    /// <summary>
    /// Entry for a graphic whose lower-cased name starts with "bumper" and matched none of the
    /// earlier prefixes.
    /// </summary>
    public class Bumper
    {
        public string name;
        public System.Drawing.Bitmap thumbnail = null;
        public bool hasNextTags = false;
        public List<DynamicTag> dynamicTags = new List<DynamicTag>();
        public bool inserted = true;
    }
    /// <summary>
    /// Entry for a graphic starting with "switcher"; of its objects, only the caption check is
    /// read.
    /// </summary>
    public class Switcher
    {
        public string name;
        /// <summary>
        /// 1 when the graphic has an object named "Caption1" or "^caption" (current culture,
        /// ignoring case), otherwise 0.
        /// </summary>
        public int captions;
        public System.Drawing.Bitmap thumbnail = null;
        public bool isCrawl = false;
    }
    public class Logos
    {
        public string tag = string.Empty;
        public List<Logo> logos = new List<Logo>();
    }
    public class Logo
    {
        public string path = string.Empty;
        public string filename = string.Empty;
    }
    /// <summary>
    /// A "^name" object found in a scene, stored without the caret and in lower case.
    /// </summary>
    public class DynamicTag
    {
        public string name { get; set; } = string.Empty;
        /// <summary>
        /// True when the tagged object is a Text object; UpdateNamedSnipes stores it as type
        /// "text", otherwise as "logo".
        /// </summary>
        public bool isText = true;
    }
    /// <summary>
    /// Reads scene structure from a Sybefen project and publishes the L3 snipes to the database.
    /// </summary>
    public class Brando
    {
        /// <summary>
        /// Read only by ReadNamedSnipes; ReadProjects works on the project passed to it.
        /// </summary>
        private Sybefen.GraphicSDK.IProject m_project = null;

        public Brando(Sybefen.GraphicSDK.IProject project)
        {
            m_project = project;
        }

        /// <summary>
        /// Builds a single Channel named after the project, in which every graphic, whatever its
        /// name, becomes an L3 entry with its tags scanned. No name prefix or shared flag is
        /// applied. Example: objects "^Title", "^NextShow" and "Logo" give dynamicTags [title] and
        /// hasNextTags true, and "Logo" adds nothing.
        /// </summary>
        public Channel ReadNamedSnipes()
        {

            // parse project and build internal data structures
            Channel _channel = new Channel();

            _channel.name = m_project.Name;

            //L3 - Snipes

            foreach (Sybefen.GraphicSDK.IGraphic g in m_project.Graphics)
            {
                L3 _l3 = new L3();
                _l3.name = g.Name;

                // Look for next tags

                foreach (Sybefen.GraphicSDK.IBaseObject o in g.Objects)
                {
                    // Lower-casing makes every test below case-insensitive, and it is why stored
                    // tag names are lower case.
                    string objectName = o.Name.ToLower();

                    // A bare "^" has length 1, so it skips this branch; since it does not start
                    // with "now" or "next", it is ignored.
                    if (objectName.StartsWith("^") && objectName.Length > 1)
                    {
                        // These are prefix tests, so "^nowplaying" and "^nextup" also count as
                        // next tags and never become dynamic tags.
                        if (objectName.StartsWith("^now") || objectName.StartsWith("^next"))
                            _l3.hasNextTags = true;
                        else if (objectName != "^channel")
                        {
                            DynamicTag tag = new DynamicTag();
                            // Drops the caret: "^price" becomes tag "price".
                            tag.name = objectName.Remove(0, 1);
                            tag.isText = (o.Type == Sybefen.GraphicSDK.ObjectType.Text);
                            _l3.dynamicTags.Add(tag);
                        }
                    }
                    else if (!_l3.hasNextTags)
                    {
                        // Look for next scen legacy name
                        if (objectName.StartsWith("now") || objectName.StartsWith("next"))
                            _l3.hasNextTags = true;
                    }
                }

                _channel.L3Scenes.Add(_l3);
            } // end L3 - Snipes


            return _channel;
        }

        /// <summary>
        /// Builds one Channel per entry of channelNames from the same project. The first channel
        /// uses plain graphic names, and later ones are shared and prefix names with "channel:".
        /// Each graphic lands in at most one list, tested in this order: "bug", "l3" or "snipe",
        /// "next", "bumper", "switcher", then exact "rating"; anything else is skipped. An empty
        /// channelNames gives an empty list.
        /// </summary>
        public List<Channel> ReadProjects(List<string> channelNames, Sybefen.GraphicSDK.IProject project)
        {
            bool first = true;

            List<Channel> channels = new List<Channel>();

            foreach (string channelName in channelNames)
            {

                // parse project and build internal data structures
                Channel _channel = new Channel();

                if (first)
                    first = false;
                else
                    _channel.shared = true;

                // Added before it is filled; the list holds the same object, so the filling below
                // is visible through it.
                channels.Add(_channel);

                _channel.name = channelName;

                foreach (Sybefen.GraphicSDK.IGraphic g in project.Graphics)
                {
                    string graphicName = g.Name.ToLower();
                    // The first matching prefix wins: "nextbug" goes to nextScenes, while
                    // "bugnext" goes to bugScenes.
                    if (graphicName.StartsWith("bug"))
                    {
                        Bug _bug = new Bug();

                        // For example, graphic "Bug1" in a second channel "East" is named
                        // "East:Bug1"; the original-case g.Name is used, not the lower-cased copy.
                        if (_channel.shared)
                            _bug.name = string.Format("{0}:{1}", _channel.name, g.Name);
                        else
                            _bug.name = g.Name;

                        foreach (Sybefen.GraphicSDK.IBaseObject o in g.Objects)
                        {
                            string objectName = o.Name.ToLower();

                            // Checked first, so a "^countdown" object sets hasCountdown and is not
                            // recorded as a dynamic tag "countdown".
                            if (objectName == "countdown" || objectName == "^countdown")
                            {
                                _bug.hasCountdown = true;
                            }
                            else if (objectName.StartsWith("^") && objectName.Length > 1)
                            {
                                if (objectName.StartsWith("^now") || objectName.StartsWith("^next"))
                                    _bug.hasNextTags = true;
                                else if (objectName != "^channel")
                                {
                                    DynamicTag tag = new DynamicTag();
                                    tag.name = objectName.Remove(0, 1);
                                    tag.isText = (o.Type == Sybefen.GraphicSDK.ObjectType.Text);
                                    _bug.dynamicTags.Add(tag);
                                }
                            }
                            else if (!_bug.hasNextTags)
                            {
                                // Look for next scen legacy name
                                if (objectName.StartsWith("now") || objectName.StartsWith("next"))
                                    _bug.hasNextTags = true;
                            }
                        }

                        _channel.bugScenes.Add(_bug);
                    }
                    else if (graphicName.StartsWith("l3") || graphicName.StartsWith("snipe"))
                    {
                        L3 _l3 = new L3();

                        if (_channel.shared)
                            _l3.name = string.Format("{0}:{1}", _channel.name, g.Name);
                        else
                            _l3.name = g.Name;

                        // Look for next tags
                        foreach (Sybefen.GraphicSDK.IBaseObject o in g.Objects)
                        {
                            string objectName = o.Name.ToLower();

                            if (objectName.StartsWith("^") && objectName.Length > 1)
                            {
                                if (objectName.StartsWith("^now") || objectName.StartsWith("^next"))
                                    _l3.hasNextTags = true;
                                else if (objectName != "^channel")
                                {
                                    DynamicTag tag = new DynamicTag();
                                    tag.name = objectName.Remove(0, 1);
                                    tag.isText = (o.Type == Sybefen.GraphicSDK.ObjectType.Text);
                                    _l3.dynamicTags.Add(tag);
                                }
                            }
                            else if (!_l3.hasNextTags)
                            {
                                // Look for next scen legacy name
                                if (objectName.StartsWith("now") || objectName.StartsWith("next"))
                                    _l3.hasNextTags = true;
                            }
                        }

                        _channel.L3Scenes.Add(_l3);
                    }
                    else if (graphicName.StartsWith("next"))
                    {
                        Next _next = new Next();

                        if (_channel.shared)
                            _next.name = string.Format("{0}:{1}", _channel.name, g.Name);
                        else
                            _next.name = g.Name;

                        // Look for next tags
                        foreach (Sybefen.GraphicSDK.IBaseObject o in g.Objects)
                        {
                            string objectName = o.Name.ToLower();

                            if (objectName.StartsWith("^") && objectName.Length > 1)
                            {
                                if (objectName.StartsWith("^now") || objectName.StartsWith("^next"))
                                    _next.hasNextTags = true;
                                else if (objectName != "^channel")
                                {
                                    DynamicTag tag = new DynamicTag();
                                    tag.name = objectName.Remove(0, 1);
                                    tag.isText = (o.Type == Sybefen.GraphicSDK.ObjectType.Text);
                                    _next.dynamicTags.Add(tag);
                                }
                            }
                            else if (!_next.hasNextTags)
                            {
                                // Look for next scen legacy name
                                if (objectName.StartsWith("now") || objectName.StartsWith("next"))
                                    _next.hasNextTags = true;
                            }
                        }

                        _channel.nextScenes.Add(_next);
                    }
                    else if (graphicName.StartsWith("bumper"))
                    {
                        Bumper _bumper = new Bumper();

                        if (_channel.shared)
                            _bumper.name = string.Format("{0}:{1}", _channel.name, g.Name);
                        else
                            _bumper.name = g.Name;

                        // Look for next tags
                        foreach (Sybefen.GraphicSDK.IBaseObject o in g.Objects)
                        {
                            string objectName = o.Name.ToLower();

                            if (objectName.StartsWith("^") && objectName.Length > 1)
                            {
                                if (objectName.StartsWith("^now") || objectName.StartsWith("^next"))
                                    _bumper.hasNextTags = true;
                                else if (objectName != "^channel")
                                {
                                    DynamicTag tag = new DynamicTag();
                                    tag.name = objectName.Remove(0, 1);
                                    tag.isText = (o.Type == Sybefen.GraphicSDK.ObjectType.Text);
                                    _bumper.dynamicTags.Add(tag);
                                }
                            }
                            else if (!_bumper.hasNextTags)
                            {
                                // Look for next scen legacy name
                                if (objectName.StartsWith("now") || objectName.StartsWith("next"))
                                    _bumper.hasNextTags = true;
                            }
                        }

                        _channel.bumperScenes.Add(_bumper);
                    }
                    else if (graphicName.StartsWith("switcher"))
                    {
                        Switcher _switcher = new Switcher();

                        if (_channel.shared)
                            _switcher.name = string.Format("{0}:{1}", _channel.name, g.Name);
                        else
                            _switcher.name = g.Name;

                        _switcher.isCrawl = false;
                        if (!_switcher.isCrawl)
                        {
                            // Looking for captions

                            if (g.Objects.Any(x => string.Equals(x.Name, "Caption1", StringComparison.CurrentCultureIgnoreCase) || string.Equals(x.Name, "^caption", StringComparison.CurrentCultureIgnoreCase)))
                                _switcher.captions = 1;
                            else
                                _switcher.captions = 0;

                            // Each switcher graphic is added with captions of 0 or 1, never a
                            // higher count.
                            _channel.switcherScenes.Add(_switcher);
                        }
                    }
                    else if (graphicName == "rating")
                    {
                        // Every graphic named "rating" writes the same value, so repeats change
                        // nothing.
                        if (_channel.shared)
                            _channel.rating = string.Format("{0}:Rating", _channel.name);
                        else
                            _channel.rating = "Rating";
                    }
                }
            }
            return channels;
        }

        public int Build()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileBuildPart;
        }

        /// <summary>
        /// Sets a named parameter on the one command shared through Globals.db. That command keeps
        /// its parameters between queries, so a name already present gets its value replaced
        /// instead of being added a second time.
        /// </summary>
        private static void SetParameter(string name, object value)
        {
            MySqlParameterCollection parameters = Globals.db.m_dbCommand.Parameters;
            if (parameters.Contains(name))
                parameters[name].Value = value;
            else
                parameters.AddWithValue(name, value);
        }

        /// <summary>
        /// Syncs the snipe tables with the project. Every snipe is marked unavailable, each current
        /// graphic is updated or inserted with available=1, its tags are reconciled, rows still
        /// unavailable are removed, every channel is flagged, and then the transaction is
        /// committed. A failure on the way rolls it all back.
        /// </summary>
        public void UpdateNamedSnipes()
        {
            // If the connection cannot be opened, Connect has already logged it; nothing is read
            // or written and Disconnect is not called.
            if (!Globals.db.Connect())
                return;

            // Created once and kept on the shared command for later calls, since Globals.db is
            // static; each write below binds @thumbnail through it.
            if (Globals.db.m_thumbnail == null)
            {
                Globals.db.m_thumbnail = new MySqlParameter("@thumbnail", MySqlDbType.MediumBlob);
                Globals.db.m_dbCommand.Parameters.Add(Globals.db.m_thumbnail);
            }
            
            try
            {
                // First update snipe table
                Channel channel = ReadNamedSnipes();

                // Everything from the availability reset to COMMIT runs in this transaction on the
                // one connection.
                Globals.db.m_dbCommand.CommandText = "START TRANSACTION;";
                Globals.db.m_dbCommand.ExecuteNonQuery();

                try
                {
                    // Marks every snipe as gone; each one still in the project is set back to 1
                    // below, and whatever stays at 0 is deleted after the loop.
                    Globals.db.m_dbCommand.CommandText = "UPDATE snipe SET available=0";
                    Globals.db.m_dbCommand.ExecuteNonQuery();

                    foreach (var snipe in channel.L3Scenes)
                    {
                        // @scene stays bound on the command, so both the SELECT and the INSERT
                        // below use it.
                        SetParameter("@scene", snipe.name);
                        Globals.db.m_dbCommand.CommandText = "SELECT id FROM snipe WHERE scene=@scene";

                        // Clearing the shared DataSet first means Tables[0] holds only this
                        // lookup's rows, not rows left from an earlier fill.
                        Globals.db.m_adapter.SelectCommand = Globals.db.m_dbCommand;
                        Globals.db.m_ds.Clear();
                        Globals.db.m_adapter.Fill(Globals.db.m_ds);

                        long snipeID = 0;
                        // Scene names are matched exactly, and only the first matching row's id is
                        // used.
                        if (Globals.db.m_ds.Tables[0].Rows.Count > 0)
                        {
                            // If the id does not parse, snipeID stays 0.
                            long.TryParse(Globals.db.m_ds.Tables[0].Rows[0]["id"].ToString(), out snipeID);

                            // The bool values format as True or False, which MySQL reads as 1 and
                            // 0; for example, id 7 with next tags and 3 tags gives "…
                            // nextTags=True, … tagCount=3 WHERE id=7".
                            Globals.db.m_dbCommand.CommandText =
                                string.Format("UPDATE snipe SET available=1, nextTags={1}, gearsTimestamp=Now(), thumbnail = @thumbnail, tagCount={2} WHERE id={0}", snipeID, snipe.hasNextTags, snipe.dynamicTags.Count);

                            // No image is sent: the thumbnail parameter is set to null before each
                            // write.
                            Globals.db.m_thumbnail.Value = null;
                            Globals.db.m_dbCommand.Prepare();
                            Globals.db.m_dbCommand.ExecuteNonQuery();
                            // Marks an existing row so that its stored tags are read and
                            // reconciled below; new snipes keep the default true.
                            snipe.inserted = false;
                        }
                        else
                        {
                            // The new row is written with available=1, so the cleanup after the
                            // loop keeps it.
                            Globals.db.m_dbCommand.CommandText =
                                string.Format("INSERT INTO snipe (scene, available, nextTags, gearsTimestamp, thumbnail, tagCount) VALUES (@scene, 1, {0}, Now(), @thumbnail, {1})",
                                snipe.hasNextTags, snipe.dynamicTags.Count);

                            Globals.db.m_thumbnail.Value = null;
                            Globals.db.m_dbCommand.Prepare();
                            Globals.db.m_dbCommand.ExecuteNonQuery();

                            // The auto-increment id of the row just inserted, used as resourceID
                            // for this snipe's tags.
                            snipeID = Globals.db.m_dbCommand.LastInsertedId;
                        }

                        // Maps a tag key to whether the project still has it. Stored keys start
                        // false, each tag met below is set true, and keys left false are deleted.
                        // For example, with stored {title, logo} and project tags {title, price},
                        // price is inserted, logo is deleted and title is kept.
                        Dictionary<string, bool> tags = new Dictionary<string, bool>();
                        // Get the existing snipe tags
                        if (!snipe.inserted)
                        {
                            Globals.db.m_dbCommand.CommandText =
                                string.Format("SELECT `key` FROM snipe_tag WHERE resourceID = {0}", snipeID);

                            // The reader must be closed before the command runs again on this
                            // connection, which is why each reader here is closed on every path.
                            MySqlDataReader reader = Globals.db.m_dbCommand.ExecuteReader();
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // A key stored twice for one snipe makes Add throw; that is
                                    // logged and rolls the whole sync back.
                                    tags.Add(reader.GetString(0), false);
                                }
                            }
                            reader.Close();
                        }

                        // For a new snipe the dictionary starts empty, so the first occurrence of
                        // a tag name is inserted at once; a repeat in the same graphic takes the
                        // lookup branch and is not inserted again.
                        foreach (var tag in snipe.dynamicTags)
                        {
                            SetParameter("@key", tag.name);
                            // A tag name met again in a new snipe is looked up below, so it is stored once.
                            if (snipe.inserted && !tags.ContainsKey(tag.name))
                            {
                                Globals.db.m_dbCommand.CommandText =
                                    string.Format("INSERT INTO snipe_tag (resourceID, `key`, `type`) VALUES ({0}, @key, '{1}')",
                                    snipeID, tag.isText ? "text" : "logo");

                                Globals.db.m_dbCommand.ExecuteNonQuery();
                            }
                            else
                            {
                                // The row's id is only tested for presence; a found row is kept as
                                // is and its type is not rewritten.
                                Globals.db.m_dbCommand.CommandText =
                                    string.Format("SELECT id FROM snipe_tag WHERE resourceID = {0} AND `key`=@key", snipeID);

                                MySqlDataReader reader = Globals.db.m_dbCommand.ExecuteReader();
                                if (!reader.HasRows)
                                {
                                    reader.Close();
                                    Globals.db.m_dbCommand.CommandText =
                                        string.Format("INSERT INTO snipe_tag (resourceID, `key`, `type`) VALUES ({0}, @key, '{1}')",
                                        snipeID, tag.isText ? "text" : "logo");

                                    Globals.db.m_dbCommand.ExecuteNonQuery();
                                }
                                else
                                {
                                    reader.Close();
                                }
                            }

                            // Indexer assignment adds or overwrites, so newly inserted keys are
                            // recorded too and never reach the delete loop.
                            tags[tag.name] = true;
                        }

                        // delete the unfound(existing) tags in the database
                        foreach (KeyValuePair<string, bool> item in tags)
                        {
                            if (item.Value == false)
                            {
                                SetParameter("@key", item.Key);
                                Globals.db.m_dbCommand.CommandText =
                                    string.Format("DELETE FROM snipe_tag WHERE resourceID = {0} AND `key`=@key", snipeID);
                                Globals.db.m_dbCommand.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure inside the per-snipe loop is logged and passed on, so the cleanup
                    // and COMMIT below are skipped and the catch below rolls the sync back.
                    ErrorLog.Log(ex.Message);
                    throw;
                }

                // remove the snipe tags, and snipe_named rows, with zero availability.

                List<int> ids = new List<int>();

                // After the loop, rows still at 0 are snipes whose scene is no longer in the
                // project.
                Globals.db.m_dbCommand.CommandText = "SELECT id FROM snipe WHERE available=0";

                MySqlDataReader result = Globals.db.m_dbCommand.ExecuteReader();
                if (result.HasRows)
                {
                    while (result.Read())
                    {
                        // The id is read as an unsigned 32-bit value and narrowed to int.
                        ids.Add((int)result.GetUInt32(0));
                    }
                }

                result.Close();

                // snipe_named rows are removed before their snipes, one snipe id at a time.
                foreach (var id in ids)
                {
                    // snipe_tag rows are deleted when the snipe is removed due
                    // to the foreign key constraint being set as "on delete cascade"
                    Globals.db.m_dbCommand.CommandText =
                        string.Format("DELETE FROM snipe_named WHERE snipeID={0}", id);

                    Globals.db.m_dbCommand.ExecuteNonQuery();
                }

                // Removes the same unavailable snipes whose ids were gathered above.
                Globals.db.m_dbCommand.CommandText = "DELETE FROM snipe WHERE available=0";
                Globals.db.m_dbCommand.ExecuteNonQuery();
                // Flags every channel, not only the channels that use a changed snipe.
                Globals.db.m_dbCommand.CommandText = "UPDATE channel SET graphicsNeedUpdating=1";
                Globals.db.m_dbCommand.ExecuteNonQuery();

                // Reached only if every step above succeeded.
                Globals.db.m_dbCommand.CommandText = "COMMIT";
                Globals.db.m_dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ErrorLog.Log(ex.Message);
                // A connection lost on the way is closed already, and its transaction with it.
                if (Globals.db.m_dbConn.State == System.Data.ConnectionState.Open)
                {
                    // Undoes everything since START TRANSACTION, including the availability reset.
                    Globals.db.m_dbCommand.CommandText = "ROLLBACK";
                    Globals.db.m_dbCommand.ExecuteNonQuery();
                }
            }
            // Runs after both success and failure, closing the shared connection.
            Globals.db.Disconnect();
        }
    }
}
