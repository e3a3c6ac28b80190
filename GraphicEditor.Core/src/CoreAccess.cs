/*
 * Turns editor actions into command objects and hands each one to MasterModule.AddCommand. Every
 * command method first writes a debug line through ErrorLog. It then builds an anonymous object
 * holding a fresh id from the shared commandId counter, a method name, a graphicId for most
 * per-graphic commands, and usually a data payload. Apart from the settable Url, that counter is
 * the only state kept here. Payloads either copy a few fields inline or wrap SDK interfaces in
 * Serialization types, and RefreshFonts turns font colours into web strings through BuildWebColor.
 * Methods return false only when a null guard (or, for materials and fonts, an Id of 0) stops them
 * before a command is queued; otherwise they return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sybefen.GraphicSDK;
using BLSoft;
using Newtonsoft.Json;
using Serialization = Sybefen.GraphicSDK.Serialization;

namespace GraphicEditor.Core
{
    public static class CoreAccess
    {
        public static string Url { get; set; }

        /// <summary>
        /// Returns the id given to the most recently queued command; because the counter starts at
        /// 1, this yields 0 before any command exists.
        /// </summary>
        public static long GetLastCommandId()
        {
            return commandId - 1;
        }

        /// <summary>
        /// Returns the id the next command will receive without consuming it, so after three
        /// commands this gives 4 while GetLastCommandId gives 3.
        /// </summary>
        public static long GetNextCommandId()
        {
            return commandId;
        }

        /// <summary>
        /// Read with a post-increment by every command builder, so ids start at 1 and rise by one
        /// per queued command. Guard clauses that return false run before the increment and use up
        /// no id.
        /// </summary>
        private static long commandId = 1;

        public static bool RenameObject(long graphicId, long id, string name)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RenameObject graphicId={0}, id={1}, name={2}", graphicId, id, name));
            
            MasterModule.AddCommand(new { id = commandId++, method = "rename", @object = "object", graphicId, data = new { id, name } });

            return true;
        }

        public static bool RenameTimeline(long id, string name)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RenameTimeline id={0}, name={1}", id, name));

            MasterModule.AddCommand(new { id = commandId++, method = "rename", @object = "timeline", data = new { id, name } });

            return true;
        }

        public static bool RenameFont(long id, string name)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RenameFont id={0}, name={1}", id, name));
            
            MasterModule.AddCommand(new { id = commandId++, method = "rename", @object = "font", data = new { id, name } });

            return true;
        }

        public static bool RenameMaterial(long id, string name)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RenameMaterial id={0}, name={1}", id, name));
            
            MasterModule.AddCommand(new { id = commandId++, method = "rename", @object = "material", data = new { id, name } });

            return true;
        }

        /// <summary>
        /// Sends the starting coordinates with the object id, whereas EndMoveObject sends only the
        /// id and MoveObject adds a parentId.
        /// </summary>
        public static bool BeginMoveObject(long graphicId, long id, double x, double y, double z)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("BeginMoveObject graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "beginmove", graphicId, data = new { id, x, y, z } });

            return true;
        }

        public static bool EndMoveObject(long graphicId, long id)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("EndMoveObject graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "endmove", graphicId, data = new { id } });

            return true;
        }

        /// <summary>
        /// Unlike BeginMoveObject, the payload also carries parentId, so the receiver gets the
        /// parent together with the new x, y and z.
        /// </summary>
        public static bool MoveObject(long graphicId, long id, double x, double y, double z, long parentId)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("MoveObject graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "move", graphicId, data = new { id, x, y, z, parentId } });

            return true;
        }

        /// <summary>
        /// Rotate and scale reuse the id, x, y, z payload shape of a move; only the method string
        /// tells them apart.
        /// </summary>
        public static bool RotateObject(long graphicId, long id, double x, double y, double z)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RotateObject graphicId={0}, id={1}", graphicId, id));
            
            MasterModule.AddCommand(new { id = commandId++, method = "rotate", graphicId, data = new { id, x, y, z } });

            return true;
        }

        public static bool ScaleObject(long graphicId, long id, double x, double y, double z)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("ScaleObject graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "scale", graphicId, data = new { id, x, y, z } });

            return true;
        }

        /// <summary>
        /// Show and lock both send a bool under the key value; UpdateAlpha reuses that key for a
        /// double.
        /// </summary>
        public static bool ShowObject(long graphicId, long id, bool value)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("ShowObject graphicId={0}, id={1}, value={2}", graphicId, id, value));

            MasterModule.AddCommand(new { id = commandId++, method = "show", graphicId, data = new { id, value } });

            return true;
        }

        public static bool LockObject(long graphicId, long id, bool value)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("LockObject graphicId={0}, id={1}, value={2}", graphicId, id, value));

            MasterModule.AddCommand(new { id = commandId++, method = "lock", graphicId, data = new { id, value } });

            return true;
        }

        public static bool UpdateAlpha(long graphicId, long id, double value)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateAlpha graphicId={0}, id={1}", graphicId, id));
            
            MasterModule.AddCommand(new { id = commandId++, method = "alpha", graphicId, data = new { id, value } });

            return true;
        }

        /// <summary>
        /// The mask file string is passed through unchanged as maskFile.
        /// </summary>
        public static bool UpdateMaskFile(long graphicId, long id, string maskFile)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateMaskFile graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "maskfile", graphicId, data = new { id, maskFile } });

            return true;
        }
        
        /// <summary>
        /// Both sizes are nullable and passed through unchanged, so a null width or height goes
        /// into the payload as null rather than being given a default here.
        /// </summary>
        public static bool UpdateMaskRect(long graphicId, long id, double? maskRectWidth, double? maskRectHeight)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateMaskRect graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new
            {
                id = commandId++, method = "maskrect", graphicId, 
                data = new { id, maskRectWidth, maskRectHeight }
            });

            return true;
        }

        /// <summary>
        /// Only alpha and visible are copied from obj, with the type fixed to ObjectType.group.
        /// </summary>
        public static bool UpdateGroup(long graphicId, long id, IBaseObject obj)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateGroup graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new
            {
                id = commandId++, 
                method = "update", 
                graphicId, 
                data = new
                {
                    type = ObjectType.group, 
                    id, 
                    alpha = obj.Alpha, 
                    visible = obj.Visible
                }
            });

            return true;
        }

        /// <summary>
        /// Sends the graphic's own position, size and flags, using graphic.Id both as graphicId and
        /// as data.id. A null graphic returns false without using an id.
        /// </summary>
        public static bool UpdateGraphic(IGraphic graphic)
        {
            if (graphic == null)
            {
                return false;
            }

            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateGraphic graphic.Id={0}", graphic.Id));

            MasterModule.AddCommand(new
            {
                id = commandId++, method = "update", graphicId = graphic.Id,
                data = new
                {
                    id = graphic.Id,
                    x = graphic.X,
                    y = graphic.Y,
                    z = graphic.Z,
                    width = graphic.Width,
                    height = graphic.Height,
                    visible = graphic.Visible,
                    locked = graphic.Locked
                }
            });

            return true;
        }

        /// <summary>
        /// The payload is a Serialization.TextObject built from obj, and the log line shows obj.Id.
        /// </summary>
        public static bool UpdateText(long graphicId, long id, ITextObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateText graphicId={0}, obj.id={1}", graphicId, obj.Id));

            MasterModule.AddCommand(new { id = commandId++, method = "update", graphicId, 
                data = new Serialization.TextObject(obj) });

            return true;
        }

        /// <summary>
        /// Follows UpdateText, wrapping obj in a Serialization.QuadObject.
        /// </summary>
        public static bool UpdateQuad(long graphicId, long id, IQuadObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateQuad graphicId={0}, obj.id={1}", graphicId, obj.Id));

            MasterModule.AddCommand(new { id = commandId++, method = "update", graphicId,
                data = new Serialization.QuadObject(obj) });

            return true;
        }

        /// <summary>
        /// Follows the same pattern with a Serialization.EmbeddedObject; here the log line shows
        /// the id argument.
        /// </summary>
        public static bool UpdateEmbedded(long graphicId, long id, IEmbeddedObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateEmbedded graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "update", graphicId, data = new Serialization.EmbeddedObject(obj) });

            return true;
        }

        /// <summary>
        /// An Id of 0 is rejected as well as null, so a material without an id never reaches the
        /// queue. Materials have no graphicId, and the data names its type as a string next to the
        /// wrapped material.
        /// </summary>
        public static bool UpdateMaterial(IMaterial obj)
        {
            if (obj == null || obj.Id == 0)
            {
                return false;
            }

            Serialization.Material material = new Serialization.Material(obj);
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateMaterial obj.id={0}", obj.Id));

            MasterModule.AddCommand(new { id = commandId++, method = "update",
                data = new { type = "material", material } });

            return true;
        }

        /// <summary>
        /// Mirrors UpdateMaterial: null or Id 0 returns false, and the font travels wrapped in
        /// Serialization.Font under type font.
        /// </summary>
        public static bool UpdateFont(IFont obj)
        {
            if (obj == null || obj.Id == 0)
            {
                return false;
            }

            Serialization.Font font = new Serialization.Font(obj);
            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateFont id={0}", font.Id));
            
            MasterModule.AddCommand(new { id = commandId++, method = "update",
                data = new { type = "font", font } });

            return true;
        }

        /// <summary>
        /// Remove commands for fonts, timelines and materials carry only the type string and the
        /// id.
        /// </summary>
        public static bool RemoveFont(long id)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RemoveFont id={0}", id));

            MasterModule.AddCommand(new { id = commandId++, method = "remove",
                data = new { type = "font", id } });

            return true;
        }

        /// <summary>
        /// Only null is rejected here, so a timeline with Id 0 is still sent.
        /// </summary>
        public static bool UpdateTimeline(ITimeline obj)
        {
            if (obj == null)
            {
                return false;
            }

            ErrorLog.Log(ErrorLogType.Debug, string.Format("UpdateTimeline id={0}", obj.Id));
            
            Serialization.Timeline timeline = new Serialization.Timeline(obj);

            MasterModule.AddCommand(new { id = commandId++, method = "update",
                data = new { type = "timeline", timeline } });

            return true;
        }

        public static bool RemoveTimeline(long id)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RemoveTimeline id={0}", id));

            MasterModule.AddCommand(new { id = commandId++, method = "remove",
                data = new { type = "timeline", id } });

            return true;
        }
        
        public static bool RemoveMaterial(long id)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RemoveMaterial id={0}", id));

            MasterModule.AddCommand(new { id = commandId++, method = "remove",
                data = new { type = "material", id } });

            return true;
        }

        /// <summary>
        /// Object removal uses the method delete rather than remove, is tagged with
        /// ObjectType.group, and passes the ids sequence as given.
        /// </summary>
        public static bool RemoveObjects(long graphicId, IEnumerable<long> ids)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("RemoveObjects graphicId={0}", graphicId));

            MasterModule.AddCommand(new { id = commandId++, method = "delete", graphicId,
                data = new { type = ObjectType.group, ids } });

            return true;
        }

        /// <summary>
        /// Clears the selection with an empty data object, unlike Select with an empty list, whose
        /// data still has an ids member.
        /// </summary>
        public static bool SelectNone(long graphicId)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("SelectNone graphicId={0}", graphicId));

            MasterModule.AddCommand(new { id = commandId++, method = "select", graphicId,
                data = new { } });

            return true;
        }

        /// <summary>
        /// The whole list is sent. Its first element is used only in the log line, and -1 is logged
        /// when the list is empty.
        /// </summary>
        public static bool Select(long graphicId, List<long> selectedObjects)
        {
            long id = selectedObjects.Count > 0 ? selectedObjects[0] : -1;
            ErrorLog.Log(ErrorLogType.Debug, string.Format("Select graphicId={0}, id={1}", graphicId, id));

            MasterModule.AddCommand(new { id = commandId++, method = "select", graphicId,
                data = new { ids = selectedObjects } });

            return true;
        }

        /// <summary>
        /// The timeline id travels as data.id next to the requested frame.
        /// </summary>
        public static bool Play(long graphicId, long timelineId, int frame)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("Play graphicId={0}, timelineId={1}, frame={2}", graphicId, timelineId, frame));

            MasterModule.AddCommand(new { id = commandId++, method = "play", graphicId, data = new { id = timelineId, frame } });

            return true;
        }

        public static bool Stop(long graphicId, long timelineId)
        {
            ErrorLog.Log(ErrorLogType.Debug, string.Format("Stop graphicId={0}, timelineId={1}", graphicId, timelineId));

            MasterModule.AddCommand(new { id = commandId++, method = "stop", graphicId, data = new { id = timelineId } });

            return true;
        }

        /// <summary>
        /// Reload and Dump carry only the id and the method name, with neither a graphicId nor
        /// data.
        /// </summary>
        public static bool Reload()
        {
            ErrorLog.Log(ErrorLogType.Debug, "Reload");

            MasterModule.AddCommand(new { id = commandId++, method = "reload" });

            return true;
        }

        public static bool Dump()
        {
            ErrorLog.Log(ErrorLogType.Debug, "Dump");

            MasterModule.AddCommand(new { id = commandId++, method = "dump" });

            return true;
        }

        /// <summary>
        /// Flattens each font into plain fields. Each colour's alpha is kept as is, while red,
        /// green and blue become a #RRGGBB string. ToList runs the projection immediately, so the
        /// values sent are those present at call time. A null fonts list makes Enumerable.Select
        /// throw.
        /// </summary>
        public static bool RefreshFonts(List<IFont> fonts)
        {
            ErrorLog.Log(ErrorLogType.Debug, "RefreshFonts");

            var list = fonts.Select(x => new
            {
                id = x.Id,
                name = x.Name,
                fontFamily = x.FontFamily,
                size = x.Size,
                faceAlpha = x.Face.Color.A, faceColor = BuildWebColor(x.Face.Color.R, x.Face.Color.G, x.Face.Color.B),
                edgeAlpha = x.Edge.Color.A, edgeColor = BuildWebColor(x.Edge.Color.R, x.Edge.Color.G, x.Edge.Color.B),
                shadowAlpha = x.Shadow.Color.A, shadowColor = BuildWebColor(x.Shadow.Color.R, x.Shadow.Color.G, x.Shadow.Color.B)
            })
                .ToList();

            MasterModule.AddCommand(new { id = commandId++, method = "fonts", 
                data = new { fonts = list.ToArray() } });

            return true;
        }

        /// <summary>
        /// Scales each 0..1 component to 0..255 with Math.Round, which rounds halves to even. For
        /// example, red 1.0, green 0.5 and blue 0 become 255, 128 (127.5 rounds to the even 128)
        /// and 0, giving #FF8000.
        /// </summary>
        private static string BuildWebColor(double red, double green, double blue)
        {
            int r = (int)Math.Round(red * 255);
            int g = (int)Math.Round(green * 255);
            int b = (int)Math.Round(blue * 255);

            // X2 sets a minimum of two upper-case hex digits, so small components gain a leading
            // zero (0.02 gives 5, written 05). A component above 1.0, such as 1.2, gives 306 and
            // three digits, 132.
            return string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
        }

        /// <summary>
        /// Uses the same rounding as BuildWebColor but prefixes 0x instead of #, so the same inputs
        /// give 0xFF8000.
        /// </summary>
        private static string BuildHexColor(double red, double green, double blue)
        {
            int r = (int)Math.Round(red * 255);
            int g = (int)Math.Round(green * 255);
            int b = (int)Math.Round(blue * 255);

            return string.Format("0x{0:X2}{1:X2}{2:X2}", r, g, b);
        }
    }
}
