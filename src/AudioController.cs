using UnityEngine;

/// <summary>
/// Singleton that plays the music on one source and the sounds on another, and shows the sound
/// button object that matches whether the sources are muted.
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    public AudioSource musicSource;
    public AudioSource soundSource;

    public GameObject soundOnButton;
    public GameObject soundOffButton;

    private void Awake()
    {
        if (instance == null)//for Singleton
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void playMusic(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void playSound(AudioClip clip)
    {
        soundSource.PlayOneShot(clip);
    }

    public void UpdateButtonObjects()
    {
        bool muted = musicSource.mute && soundSource.mute;
        soundOnButton.SetActive(!muted);
        soundOffButton.SetActive(muted);
    }
}
