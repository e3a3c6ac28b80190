/*
 * Models an object embedded in a graphic, with a size, a location string and a mute flag, and
 * keeps the core copy in step. Each setter hands ChangeProperty the field, the new value and an
 * apply action. The apply action stores the value, raises notifications and calls CoreNotify,
 * which sends the graphic id, the object id and this model to CoreAccess.UpdateEmbedded. The three
 * constructors (new with defaults, loaded from a serialized EmbeddedObject, and the copy used by
 * Clone) fill the fields directly, call CoreNotify once and only then set _Initialized.
 */
using System;
using System.ComponentModel;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using RMUtility;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class EmbeddedObjectModel : BaseObjectModel, IEmbeddedObject
    {
        private double _Width;
        private double _Height;
        private string _Location;
        private bool _Mute;

        /// <summary>
        /// Constructor to create a new embedded object with default values.
        /// </summary>
        /// <param name="graphic"></param>
        public EmbeddedObjectModel(GraphicModel graphic)
            : base(graphic)
        {
            // A new object gets its default name from GraphicManager for this graphic and an 800
            // by 600 size. Location stays null and Mute stays false.
            _Name = GraphicManager.GetDefaultEmbeddedName(graphic);
            _Width = 800;
            _Height = 600;
            CoreNotify();
            _Initialized = true;
        }

        /// <summary>
        /// Constructor to use when loading a project.
        /// </summary>
        /// <param name="graphic"></param>
        /// <param name="embeddedObj"></param>
        public EmbeddedObjectModel(GraphicModel graphic, EmbeddedObject embeddedObj)
            : base(graphic, embeddedObj)
        {
            _Width = embeddedObj.Width;
            _Height = embeddedObj.Height;
            _Location = embeddedObj.Location;
            _Mute = embeddedObj.Mute;

            CoreNotify();
            _Initialized = true;
        }

        /// <summary>
        /// Constructor to use for a duplicated object in the same graphic
        /// </summary>
        /// <param name="source"></param>
        /// <param name="graphic"></param>
        protected EmbeddedObjectModel(EmbeddedObjectModel source, GraphicModel graphic)
            : base(source, graphic)
        {
            // The copy keeps the source's name unchanged, whereas a new object asks GraphicManager
            // for one.
            _Name = source.Name;
            _Width = source.Width;
            _Height = source.Height;
            _Location = source.Location;
            _Mute = source.Mute;

            CoreNotify();
            _Initialized = true;
        }

        public override ObjectType Type
        {
            get { return ObjectType.Embedded; }
        }

        /// <summary>
        /// The embedded object's width.
        /// </summary>
        [Description("The embedded object's width.")]
        [Category("Embedded Properties")]
        public double Width
        {
            get { return _Width; }
            set
            {
                // This is to ensure the it isnot a fraciontal value
                int val = (int)Math.Round(value);
                // Math.Round rounds midpoints to even, so 800.4 and 800.5 both become 800 and are
                // ignored when the width is already 800, while 801.5 becomes 802. The comparison
                // is made against the rounded value.
                if (_Width != val)
                {
                    // Notifications and the core update run through InvokeAction after the field
                    // is set, so listeners and core both see the new width. X is raised alongside
                    // Width so that bindings to X read again after a size change.
                    Action<double> setWidth = x => 
                    {
                        _Width = x;
                        InvokeAction(() => 
                        {
                            NotifyPropertyChanged("Width");
                            NotifyPropertyChanged("X");
                            CoreNotify();
                        });
                    };
                    ChangeProperty("Width", ref _Width, val, setWidth);
                }
            }
        }

        /// <summary>
        /// The embedded object's height.
        /// </summary>
        [Description("The embedded object's height.")]
        [Category("Embedded Properties")]
        public double Height
        {
            get { return _Height; }
            set
            {
                // This is to ensure the it isnot a fraciontal value
                int val = (int)Math.Round(value);
                // Rounded the same way as Width, and Y is raised with Height just as X is raised
                // with Width.
                if (_Height != val)
                {
                    Action<double> setHeight = y =>
                    {
                        _Height = y;
                        InvokeAction(() =>
                        {
                            NotifyPropertyChanged("Height");
                            NotifyPropertyChanged("Y");
                            CoreNotify();
                        });
                    };
                    ChangeProperty("Height", ref _Height, val, setHeight);
                }
            }
        }

        /// <summary>
        /// The location of the embedded object.
        /// </summary>
        [Description("The location of the embedded object.")]
        [Category("Embedded Properties")]
        public string Location
        {
            get { return _Location; }
            set
            {
                // String != compares by value, so assigning equal text, or null over null, makes
                // no change.
                if (_Location != value)
                {
                    Action<string> setLocation = x => _Location = x;
                    // CreateUpdate builds the apply action from the property name, the field
                    // setter and CoreNotify, instead of the inline lambda that Width uses.
                    Action<string> update = CreateUpdate("Location", setLocation, CoreNotify);

                    ChangeProperty("Location", ref _Location, value, update);
                }
            }
        }

        /// <summary>
        /// Whether the embedded object should be muted.
        /// </summary>
        [Description("Whether the embedded object should be muted.")]
        [Category("Embedded Properties")]
        public bool Mute
        {
            get { return _Mute; }
            set
            {
                if (_Mute != value)
                {
                    Action<bool> setMute = x => _Mute = x;
                    Action<bool> update = CreateUpdate("Mute", setMute, CoreNotify);

                    ChangeProperty("Mute", ref _Mute, value, update);
                }
            }
        }

        /// <summary>
        /// Goes through the protected copy constructor, so the copy is bound to the given graphic
        /// and is sent to core when it is created.
        /// </summary>
        public override BaseObjectModel Clone(GraphicModel graphic)
        {
            return new EmbeddedObjectModel(this, graphic);
        }

        private void CoreNotify()
        {
            // Skipped while ApplicationState has no view model or this object has no graphic,
            // because UpdateEmbedded needs the graphic's id.
            if (ApplicationState.ViewModel == null || Graphic == null)
            {
                return;
            }

            CoreAccess.UpdateEmbedded(Graphic.Id, Id, this);
        }
    }
}
