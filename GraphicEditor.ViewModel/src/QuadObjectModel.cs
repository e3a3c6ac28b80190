/*
 * Editor model of one quad object. It holds the quad's width, height, animation speed, scale type,
 * loop and mute flags and material. After construction and after every setter, it pushes its whole
 * state to the core through CoreAccess.UpdateQuad. It has three constructors: one fills defaults
 * for a new quad, one reads a serialized QuadObject and finds its material by id in the project,
 * and one copies another model for Clone. The material takes part in reference counting: each
 * constructor that assigns it calls AddReference, and the Material setter removes the old
 * reference before adding the new one.
 */
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using System;
using System.ComponentModel;
using System.Linq;

namespace GraphicEditor.ViewModel
{
    public class QuadObjectModel : BaseObjectModel, IQuadObject
    {
        #region Base Variables

        private double _Width;
        private double _Height;
        private double _AnimationSpeed;
        private bool _Loop, _Mute;
        private ScaleType _ScaleType;
        private MaterialModel _Material;

        #endregion
        #region Object Model

        public QuadObjectModel(GraphicModel graphic) : base(graphic)
        {
            // The new quad starts at 100 by 100, with normal speed, stretched texture, looping and
            // sound on.
            _Name = GraphicManager.GetDefaultQuadName(graphic);
            _Width = 100;
            _Height = 100;
            _AnimationSpeed = 1.0;
            _ScaleType = ScaleType.Stretch;
            _Loop = true;
            _Mute = false;

            // Called last so the core gets the fully initialised values; it does nothing when
            // there is no view model or no graphic yet.
            CoreNotify();
        }

        public QuadObjectModel(GraphicModel graphic, QuadObject quadObj)
            : base(graphic, quadObj)
        {
            _Width = quadObj.Width;
            _Height = quadObj.Height;
            _AnimationSpeed = quadObj.AnimationSpeed;
            _ScaleType = quadObj.ScaleType;
            // If no material has the stored id, or the match is not a MaterialModel, the field
            // stays null and no reference is registered.
            _Material = graphic.Project.Materials.FirstOrDefault(x => x.Id == quadObj.MaterialId) as MaterialModel;
            _Material?.AddReference(this);
            _Loop = quadObj.Loop;
            _Mute = quadObj.Mute;

            // Runs after the base constructor and the field copies, so the core sees the loaded
            // values rather than defaults.
            CoreNotify();
        }

        /// <summary>
        /// Used by Clone. The copy shares the source's material instance instead of duplicating it,
        /// and registers as one of its references.
        /// </summary>
        protected QuadObjectModel(QuadObjectModel source, GraphicModel graphic)
            : base(source, graphic)
        {
            _Name = source.Name;
            _Width = source.Width;
            _Height = source.Height;
            _AnimationSpeed = source.AnimationSpeed;
            _ScaleType = source.ScaleType;
            _Material = source.Material as MaterialModel;
            _Material?.AddReference(this);
            _Loop = source.Loop;
            _Mute = source.Mute;

            CoreNotify();
        }

        public override ObjectType Type => ObjectType.Quad;
        public override BaseObjectModel Clone(GraphicModel graphic)
        {
            return new QuadObjectModel(this, graphic);
        }
        [Description("The quad's width.")]
        [Category("Quad Properties")]
        public double Width
        {
            get { return _Width; }
            set
            {
                // The value is rounded to a whole number but kept as a double. For example, 100.6
                // becomes 101, and 100.5 becomes 100 because Math.Round rounds halves to even by
                // default.
                _Width = (int)Math.Round(value);
                CoreNotify();
                NotifyPropertyChanged("Width");
                // Listeners bound to X are also told to read it again whenever the width changes.
                NotifyPropertyChanged("X");
            }
        }
        [Description("The quad's height.")]
        [Category("Quad Properties")]
        public double Height
        {
            get { return _Height; }
            set
            {
                _Height = (int)Math.Round(value);
                CoreNotify();
                NotifyPropertyChanged("Height");
                // Listeners bound to Y are also told to read it again whenever the height changes.
                NotifyPropertyChanged("Y");
            }
        }
        [Description("The quad's animation speed.")]
        [Category("Quad Properties")]
        public double AnimationSpeed
        {
            get { return _AnimationSpeed; }
            set
            {
                _AnimationSpeed = value;
                CoreNotify();
                NotifyPropertyChanged("AnimationSpeed");
            }
        }
        [Description("If true, video media will loop, otherwise it will stop after the first run.")]
        [Category("Quad Properties")]
        public bool Loop
        {
            get { return _Loop; }
            set
            {
                _Loop = value;
                CoreNotify();
                NotifyPropertyChanged("Loop");
            }
        }
        [Description("If true, video media will be muted, otherwise any audio will be played with the video.")]
        [Category("Quad Properties")]
        public bool Mute
        {
            get { return _Mute; }
            set
            {
                _Mute = value;
                CoreNotify();
                NotifyPropertyChanged("Mute");
            }
        }
        [Description("The texture's scale technique.")]
        [Category("Quad Properties")]
        public ScaleType ScaleType
        {
            get { return _ScaleType; }
            set
            {
                _ScaleType = value;
                CoreNotify();
                NotifyPropertyChanged("ScaleType");
            }
        }
        /// <summary>
        /// Only raises notifications so bindings re-read the size and material; it neither changes
        /// fields nor calls the core.
        /// </summary>
        public void RefreshMaterial()
        {
            NotifyPropertyChanged("Width");
            NotifyPropertyChanged("Height");
            NotifyPropertyChanged("Material");
        }
        [Description("The quad's material properties.")]
        [Category("Quad Properties")]
        [DisplayName("Material")]
        public IMaterial Material
        {
            get { return _Material; }
            set
            {
                // The old material drops this quad before the field is replaced, so its count
                // stays right. Assigning the same material removes and then re-adds the reference.
                // A value that is not a MaterialModel leaves the field null.
                _Material?.RemoveReference(this);
                _Material = value as MaterialModel;
                _Material?.AddReference(this);
                CoreNotify();
                NotifyPropertyChanged("Material");
            }
        }

        private void CoreNotify()
        {
            // Skips the core update while the application view model is absent or the object has
            // no graphic.
            if (ApplicationState.ViewModel != null && Graphic != null)
            {
                GraphicEditor.Core.CoreAccess.UpdateQuad(Graphic.Id, Id, this);
            }
        }
        #endregion
    }
}
