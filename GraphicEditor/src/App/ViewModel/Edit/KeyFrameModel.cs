/*
 * A bindable time/value pair implementing IKeyFrame; the three constructors start from zero, from
 * explicit numbers, or from another IKeyFrame's values.
 */
using RMUtility.ViewModel;
using Sybefen.GraphicSDK;

namespace GraphicEditor.App.ViewModel.Edit
{
	public class KeyFrameModel : ModelBase, IKeyFrame
	{
		#region Constructors

		public KeyFrameModel()
		{
			Time = 0;
			Value = 0;
		}

		public KeyFrameModel(double time, double value)
		{
			Time = time;
			Value = value;
		}

		public KeyFrameModel(IKeyFrame initialObj)
		{
			Time = initialObj.Time;
			Value = initialObj.Value;
		}

		#endregion // Constructors

		#region Public Properties

		public double Time
		{
			get { return _Time; }
			// Unlike most setters in this project, this raises a change notification even when the
			// value is unchanged, and so does Value.
			set
			{
				_Time = value;
				NotifyPropertyChanged(nameof(Time));
			}
		}

		public double Value
		{
			get { return _Value; }
			set
			{
				_Value = value;
				NotifyPropertyChanged(nameof(Value));
			}
		}

		#endregion // Public Properties

		#region Private Fields

		private double _Time;
		private double _Value;

		#endregion // Private Fields
	}
}
