// Stand-in for Unity's VideoPlayer. It decodes nothing: Prepare answers on the next frame (an error
// when the file is missing), Play moves the time with the clock, and every clip lasts clipFrames
// frames at 30 per second.
namespace UnityEngine.Video
{
	using System.Collections;
	using System.IO;

	public enum VideoSource { VideoClip, Url }

	public enum VideoRenderMode { RenderTexture = 2 }

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		/// <summary>Stand-in setting: the length of every clip, 10.4 seconds by default.</summary>
		public static ulong clipFrames = 312;

		private Coroutine playing;
		private bool mute;

		public bool playOnAwake = true;
		public VideoSource source;
		public VideoRenderMode renderMode;
		public string url;

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;
		public event ErrorEventHandler errorReceived;

		public Texture texture { get; private set; }

		public ulong frameCount { get; private set; }

		public float frameRate
		{
			get { return 30; }
		}

		public double time { get; private set; }

		public void Prepare()
		{
			Engine.StartCoroutine(this, Preparing());
		}

		private IEnumerator Preparing()
		{
			yield return null;
			if (!File.Exists(url))
			{
				if (errorReceived != null)
					errorReceived(this, "Cannot read file " + url);
				yield break;
			}
			frameCount = clipFrames;
			texture = new Texture { width = 1280, height = 720 };
			if (prepareCompleted != null)
				prepareCompleted(this);
		}

		public void Play()
		{
			Stop();
			playing = Engine.StartCoroutine(this, Playing());
		}

		private IEnumerator Playing()
		{
			while (true)
			{
				yield return null;
				time += Time.deltaTime;
				if (time * frameRate >= frameCount)
				{
					playing = null;
					if (loopPointReached != null)
						loopPointReached(this);
					yield break;
				}
			}
		}

		public void Stop()
		{
			if (playing != null)
				playing.done = true;
			playing = null;
			time = 0;
		}

		public void SetDirectAudioMute(ushort trackIndex, bool value)
		{
			mute = value;
		}

		public bool GetDirectAudioMute(ushort trackIndex)
		{
			return mute;
		}
	}
}
