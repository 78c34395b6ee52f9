/*
 * Plays or stops the sibling AudioSource from animation events; a null clip replays whatever clip
 * the source already holds.
 */
using UnityEngine;

/*
 * Purpose: Provide audio interfaces for animation events
 */
public class AnimationInterface : MonoBehaviour {  
    public void AudioPlay(AudioClip clip)
    {
        if(clip)
            GetComponent<AudioSource>().clip = clip;
        GetComponent<AudioSource>().Play();
    }

    public void AudioStop()
    {
        GetComponent<AudioSource>().Stop();
    }
}
