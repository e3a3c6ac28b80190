/*
 * Edits a quad object: its size, playback settings, scale type and material, each kept in step
 * with the core through CoreNotify after a change. Setters hand the new value to ChangeProperty
 * together with an action that stores it and raises notifications; the numeric and flag setters
 * build that action through CreateUpdate. The quad also registers itself in its material's weak
 * reference list and moves that registration when the material changes.
 */
using System;
using System.ComponentModel;
using Sybefen.GraphicSDK;
using System.Linq;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;

namespace GraphicEditor.App.ViewModel.Edit
{
	public class QuadObjectModel : BaseObjectModel, IQuadObject
	{
		public QuadObjectModel(GraphicModel graphic)
			: base(graphic)
		{
			// New quads default to 100 by 100, speed 1, Scale_To_Fit, looping and unmuted, with no
			// material.
			_Name = GraphicManager.GetDefaultQuadName(graphic);
			_Width = 100;
			_Height = 100;
			_AnimationSpeed = 1;
			_ScaleType = ScaleType.Scale_To_Fit;
			_Loop = true;
			_Mute = false;
			CoreNotify();
			_Initialized = true;
		}

		public QuadObjectModel(GraphicModel graphic, QuadObject quadObj)
			: base(graphic, quadObj)
		{
			_Width = quadObj.Width;
			_Height = quadObj.Height;
			_AnimationSpeed = quadObj.AnimationSpeed;
			_ScaleType = quadObj.ScaleType;
			// The material is looked up by Id among the project's materials; if there is no match,
			// or the match is not a MaterialModel, the quad has no material.
			_Material = graphic.ProjectModel.AllMaterials.FirstOrDefault(x => x.Id == quadObj.MaterialId) as MaterialModel;
			_Material?.AddReference(this);
			_Loop = quadObj.Loop;
			_Mute = quadObj.Mute;
			CoreNotify();
			_Initialized = true;
		}

		protected QuadObjectModel(QuadObjectModel source, GraphicModel graphic)
			: base(source, graphic)
		{
			_Name = source.Name;
			_Width = source.Width;
			_Height = source.Height;
			_AnimationSpeed = source.AnimationSpeed;
			_ScaleType = source.ScaleType;
			// The copy shares the source's material and registers itself with it as a separate
			// user.
			_Material = source.Material as MaterialModel;
			_Material?.AddReference(this);
			_Loop = source.Loop;
			_Mute = source.Mute;
			CoreNotify();
			_Initialized = true;
		}

		public override ObjectType Type => ObjectType.Quad;

		[Description("The quad's width.")]
		[Category("Quad Properties")]
		public double Width
		{
			get { return _Width; }
			set
			{
				// Widths are rounded to whole numbers before comparing. Math.Round rounds halves
				// to even, so 100.5 gives 100 and a quad that is already 100 wide is left
				// unchanged.
				int newWidth = (int)Math.Round(value);
				if (_Width != newWidth)
				{
					Action<double> newAction = x =>
					{
						_Width = x;
						// Notifications and the core update go through InvokeAction; X is
						// announced as well whenever the width changes.
						InvokeAction(() =>
						{
							NotifyPropertyChanged(nameof(Width));
							NotifyPropertyChanged(nameof(X));
							CoreNotify();
						});
					};
					ChangeProperty(nameof(Width), ref _Width, newWidth, newAction);
				}
			}
		}

		[Description("The quad's height.")]
		[Category("Quad Properties")]
		public double Height
		{
			get { return _Height; }
			set
			{
				// Uses the same rounding as Width; a change also announces Y.
				int newHeight = (int)Math.Round(value);
				if (_Height != newHeight)
				{
					Action<double> newAction = x =>
					{
						_Height = x;
						InvokeAction(() =>
						{
							NotifyPropertyChanged(nameof(Height));
							NotifyPropertyChanged(nameof(Y));
							CoreNotify();
						});
					};
					ChangeProperty(nameof(Height), ref _Height, newHeight, newAction);
				}
			}
		}

		[Description("The quad's animation speed.")]
		[Category("Quad Properties")]
		public double AnimationSpeed
		{
			get { return _AnimationSpeed; }
			set
			{
				// The comparison is exact, so any different double, however close, counts as a
				// change.
				if (_AnimationSpeed != value)
				{
					Action<double> newAction = x => { _AnimationSpeed = x; };
					Action<double> updateAction = CreateUpdate(nameof(AnimationSpeed), newAction, CoreNotify);
					ChangeProperty(nameof(AnimationSpeed), ref _AnimationSpeed, value, updateAction);
				}
			}
		}

		[Description("If true, video media will loop, otherwise it will stop after the first run.")]
		[Category("Quad Properties")]
		public bool Loop
		{
			get { return _Loop; }
			set
			{
				if (_Loop != value)
				{
					Action<bool> newAction = x => { _Loop = x; };
					Action<bool> updateAction = CreateUpdate(nameof(Loop), newAction, CoreNotify);
					ChangeProperty(nameof(Loop), ref _Loop, value, updateAction);
				}
			}
		}

		[Description("If true, video media will be muted, otherwise any audio will be played with the video.")]
		[Category("Quad Properties")]
		public bool Mute
		{
			get { return _Mute; }
			set
			{
				if (_Mute != value)
				{
					Action<bool> newAction = x => { _Mute = x; };
					Action<bool> updateAction = CreateUpdate(nameof(Mute), newAction, CoreNotify);
					ChangeProperty(nameof(Mute), ref _Mute, value, updateAction);
				}
			}
		}

		[Description("The texture's scale technique.")]
		[Category("Quad Properties")]
		public ScaleType ScaleType
		{
			get { return _ScaleType; }
			set
			{
				if (_ScaleType != value)
				{
					Action<ScaleType> newAction = x => { _ScaleType = x; };
					Action<ScaleType> updateAction = CreateUpdate(nameof(ScaleType), newAction, CoreNotify);
					ChangeProperty(nameof(ScaleType), ref _ScaleType, value, updateAction);
				}
			}
		}

		[Description("The quad's material properties.")]
		[Category("Quad Properties")]
		[DisplayName("Material")]
		public IMaterial Material
		{
			get { return _Material; }
			set
			{
				// Any IMaterial that is not a MaterialModel becomes null here, so assigning one
				// clears the material.
				MaterialModel material = value as MaterialModel;
				if (_Material != material)
				{
					Action<MaterialModel> newAction = x =>
					{
						InvokeAction(() =>
						{
							// The old material drops this quad before the new one adds it, which
							// keeps each material's list of users accurate.
							_Material?.RemoveReference(this);
							_Material = x;
							_Material?.AddReference(this);
							CoreNotify();
							NotifyPropertyChanged(nameof(Material));
						});
					};

					ChangeProperty(nameof(Material), ref _Material, material, newAction);
				}
			}
		}

		public override BaseObjectModel Clone(GraphicModel graphic)
		{
			return new QuadObjectModel(this, graphic);
		}

		public void CoreNotify()
		{
			// Skipped while no view model exists or the quad has no graphic; otherwise sends the
			// full quad state keyed by the graphic's Id and the quad's Id.
			if ((ApplicationState.ViewModel != null) && (Graphic != null))
			{
				CoreAccess.UpdateQuad(Graphic.Id, Id, this);
			}
		}

		private double _Width;
		private double _Height;
		private double _AnimationSpeed;
		private bool _Loop;
		private bool _Mute;
		private ScaleType _ScaleType;
		private MaterialModel _Material;
	}
}
