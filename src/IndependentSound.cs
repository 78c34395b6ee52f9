using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IndependentSound : MonoBehaviour {
	// stores the instanced categories
	private static Dictionary<string, List<IndependentSound>> categories = new Dictionary<string, List<IndependentSound>>();

	string category = null;

	/// <summary>
	/// Creates a standalone object that plays the clip once and destroys itself; roomObject,
	/// fadeOutTime and fadeInTime are accepted but not used.
	/// </summary>
	public static IndependentSound PlayAt(AudioClip clip, Vector3 position, float volume = 1f, float pitch = 1f, GameObject roomObject = null, bool loop = false,
	                                      string category = null, int maxPerCategory = 0, float fadeOutTime = 0f, float fadeInTime = 0f) {
		// create object
		GameObject sfx = new GameObject(clip.name + " - Sound");
		AudioSource asrc = sfx.AddComponent<AudioSource>();
		IndependentSound isnd = sfx.AddComponent<IndependentSound>();

		sfx.transform.position = position;
		asrc.clip = clip;
		asrc.loop = loop;
		asrc.pitch = pitch;
		asrc.volume = volume;

		// store this in a category
		if (category != null) {
			isnd.category = category;
			// Categories are created on first use and kept for the life of the static dictionary,
			// even when empty.
			if (!categories.ContainsKey(category)) {
				categories.Add(category, new List<IndependentSound>());
			}
			List<IndependentSound> clist = categories[category];
			clist.Add(isnd);

			// Oldest sounds sit at the front. Example: max 3 and a fifth sound added gives
			// removeCount 2, so the first two are stopped and dropped.
			if (maxPerCategory > 0 && clist.Count > maxPerCategory) {
				// more than the max amount of sounds in this category, so stop the
				// ones in the front
				int removeCount = clist.Count - maxPerCategory;
				for (int i = 0; i < removeCount; ++i) {
					// Stopping also destroys the sound, so one trimmed before its Start never plays.
					clist[i].Stop();
				}
				clist.RemoveRange(0, removeCount);
			}
		}

		// done: return the instance
		return isnd;
	}

	public void Stop() {
		GetComponent<AudioSource>().Stop();
		Destroy(gameObject);
	}

	IEnumerator Start() {
		// Playback starts in Start, one frame after creation, so settings made after PlayAt still
		// apply.
		GetComponent<AudioSource>().Play();

		// wait for the sound to complete
		while (GetComponent<AudioSource>().isPlaying)
			yield return new WaitForEndOfFrame();

		Destroy(gameObject);
	}

	void OnDestroy() {
		if (category != null) {
			// Removing an instance already trimmed from the list does nothing, since List.Remove
			// ignores missing items.
			categories[category].Remove(this);
		}
	}


}
