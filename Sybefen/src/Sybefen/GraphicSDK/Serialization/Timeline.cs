using System.Collections.Generic;
using System.Linq;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A timeline and its animations. Each animation lists the objects it moves, and each of those
	/// its channels with their key frames.
	/// </summary>
	public class Timeline
	{
		public Timeline()
		{
			Animations = new List<Animation>();
		}

		public Timeline(ITimeline timeline) : this()
		{
			Id = timeline.Id;
			Name = timeline.Name;
			Duration = timeline.Duration;
			TimeScale = timeline.TimeScale;
			Animations.AddRange(timeline.Animations.Select(x => new Animation(x)));
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public double? Duration { get; set; }
		public double TimeScale { get; set; }
		public List<Animation> Animations { get; set; }
	}

	public class Animation
	{
		public Animation()
		{
			AnimatedObjects = new List<AnimatedObject>();
		}

		/// <summary>
		/// Animated objects whose design object no longer exists are left out.
		/// </summary>
		public Animation(IAnimation animation) : this()
		{
			Id = animation.Id;
			Name = animation.Name;
			StartTime = animation.StartTime;
			Condition = animation.Condition;
			AnimatedObjects.AddRange(animation.AnimatedObjects.Where(x => x.Object != null).Select(x => new AnimatedObject(x)));
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public double StartTime { get; set; }
		public string Condition { get; set; }
		public List<AnimatedObject> AnimatedObjects { get; set; }
	}

	public class AnimatedObject
	{
		public AnimatedObject()
		{
			AnimatedChannels = new List<AnimatedChannel>();
		}

		public AnimatedObject(IAnimatedObject animatedObject) : this()
		{
			ObjectId = animatedObject.Object.Id;
			AnimatedChannels.AddRange(animatedObject.Channels.Select(x => new AnimatedChannel(x)));
		}

		/// <summary>
		/// Id of the design object in its graphic.
		/// </summary>
		public long ObjectId { get; set; }

		public List<AnimatedChannel> AnimatedChannels { get; set; }
	}

	public class AnimatedChannel
	{
		public AnimatedChannel()
		{
			KeyFrames = new List<KeyFrame>();
		}

		public AnimatedChannel(IAnimatedChannel channel) : this()
		{
			IsEnabled = channel.IsEnabled;
			Channel = channel.Channel;
			KeyFrames.AddRange(channel.KeyFrames.Select(x => new KeyFrame(x)));
		}

		public bool IsEnabled { get; set; }
		public AnimationChannel Channel { get; set; }
		public List<KeyFrame> KeyFrames { get; set; }
	}

	/// <summary>
	/// A value of a channel at a time; for IsVisible the value is a fraction from 0 to 1.
	/// </summary>
	public class KeyFrame
	{
		public KeyFrame()
		{
		}

		public KeyFrame(IKeyFrame keyFrame)
		{
			Time = keyFrame.Time;
			Value = keyFrame.Value;
		}

		public double Time { get; set; }
		public double Value { get; set; }
	}
}
