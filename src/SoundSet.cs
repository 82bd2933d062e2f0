/*
 * Scene UI hook for music controls. Start points the sound manager's static source at the
 * AudioSource on the "SoundManager"-tagged object, and the button methods forward to the manager's
 * static calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SoundSet : MonoBehaviour
{
    [SerializeField]
    private AudioSource soundS;
    private Slider soundSlider;
    
    void Start ()
	{
	    soundS = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<AudioSource>();
	    SoundManagerScript.soundSource = soundS;
	}
	
	void Update ()
	{
        
	}

    public void PlayMusic()
    {
        SoundManagerScript.PlayMusic();
    }

    public void StopMusic()
    {
        SoundManagerScript.StopMusic();
    }

    public void Mute()
    {
        SoundManagerScript.Mute();
    }
}
