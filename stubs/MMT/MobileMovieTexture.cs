// Stand-in for the Mobile Movie Texture plug-in, a renderer: a movie "plays" for Duration seconds of
// game time, prints its path when it starts, then raises onFinished. Nothing is decoded or drawn.
using UnityEngine;

namespace MMT
{
	public enum NativeRenderingPluginOps { SubmitTexturesForDecode = 1 }

	public class MobileMovieTexture : MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);
		public event OnFinished onFinished;

		public string Path;
		public Material[] MovieMaterial;
		public bool PlayAutomatically;
		public int LoopCount;
		public float Duration = 1f;
		float playStart = -1;

		void Start()
		{
			if (PlayAutomatically)
				Play();
		}

		public void Play()
		{
			playStart = Time.time;
			Debug.Log("movie: " + Path);
		}

		public void Stop()
		{
			playStart = -1;
		}

		void Update()
		{
			if (playStart >= 0 && Time.time - playStart >= Duration - 0.001f)
			{
				playStart = -1;
				if (onFinished != null)
					onFinished(this);
			}
		}
	}
}
