using System.Collections;

namespace MMT
{
	/// <summary>
	/// This singleton periodically submits Video Textures to be decoded by the Native Rendering Plugin
	/// </summary>
	public class MobileMovieManager : UnityEngine.MonoBehaviour
	{
		public static MobileMovieManager Instance = null;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Remove the Singleton Instance.
		/// </summary>
		void OnDestroy()
		{
			Instance = null;
		}

		void OnEnable()
		{
			// Started by name so that StopCoroutine by the same name in OnDisable can stop it;
			// each enable starts a new loop.
			this.StartCoroutine("DecodeCoroutine");
		}

		void OnDisable()
		{
			this.StopCoroutine("DecodeCoroutine");
		}

		IEnumerator DecodeCoroutine()
		{
			// Runs until the component is disabled. Waiting for end of frame submits textures
			// after each frame's rendering.
			while (true)
			{
				// Wait for the next frame
				yield return new UnityEngine.WaitForEndOfFrame();

				// Submit all Video Textures for decoding
				UnityEngine.GL.IssuePluginEvent((int)NativeRenderingPluginOps.SubmitTexturesForDecode);
			}
		}
	}
}
