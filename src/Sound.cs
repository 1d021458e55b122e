using UnityEngine;

/// <summary>
/// One-shot sounds: each plays on its own object, which removes itself when the clip ends.
/// </summary>
public class Sound : MonoBehaviour
{
	public enum eSoundID
	{
		tramp_hit_01,
		boost_01,
		bike_hit_01,
		lane_change_01,
		ground_hit_01
	}

	public static void PlayParentedSoundAtLocation(eSoundID inSoundID, Vector3 inPosition, Transform inParent)
	{
		GameObject		obj = new GameObject(inSoundID.ToString());
		obj.transform.position = inPosition;
		obj.transform.parent = inParent;
		// The clip may be missing: the object then goes at the end of the frame.
		AudioClip		clip = Resources.Load("Sounds/" + inSoundID) as AudioClip;
		AudioSource		source = obj.AddComponent<AudioSource>();
		source.clip = clip;
		source.Play();
		Destroy(obj, clip ? clip.length : 0);
	}
}
