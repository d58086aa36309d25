/*
 * Sets the global listener volume from the saved audio state at start, and offers calls to mute,
 * unmute or stop every AudioSource in the loaded scenes.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    void Start ()
    {
        int audioState = SaveData.AUDIO_STATE.VALUE;
        // Only states 1 and 3 unmute; any other value, such as 2, sets volume 0.
        if (1 == audioState || 3 == audioState)
            EnableAudios(true);
        else
            EnableAudios(false);
    }

    public void StopAllSounds()
    {
        AudioSource[] audios = FindObjectsOfType<AudioSource>();
        if (audios != null)
        {
            foreach(AudioSource audioSource in audios)
            {
                audioSource.Stop();
            }
        }
    }

    public void EnableAudios(bool enable)
    {
        if (enable)
            AudioListener.volume = 1;
        else
            AudioListener.volume = 0;
    }
}
