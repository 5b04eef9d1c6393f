// Stand-in for the Unity engine's assets and media components: blank named Texture, Texture2D,
// Sprite and AudioClip; AudioSource and Animator that record their state; Animation.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class Animation : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play ()
		{
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public static void PlayClipAtPoint (AudioClip clip, Vector3 position)
		{
			Debug.Log ("Sound: " + clip.name);
		}
	}

	public class Animator : Behaviour
	{
		public string state;
		public float normalizedTime;

		public void Play (string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			this.normalizedTime = normalizedTime;
		}
	}
}
