/*
 * Plays one short sound effect on this GameObject's AudioSource, then passes the component to
 * SoundManagerScript. Init is a coroutine: it picks a clip for the requested SoundEffect through
 * GetAudioClip, applies the global mute and volume settings, plays the clip once, waits until
 * playback ends, and then calls SoundManagerScript.DeleteSoundEffect. Start must run before Init
 * so that audioSource refers to the AudioSource on the same GameObject.
 */
using System.Collections;
using UnityEngine;

public class SoundEffectScript : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {
        // Replaces any reference assigned in the Inspector, so Init needs an AudioSource on this
        // same GameObject.
        audioSource = GetComponent<AudioSource>();
    }

    public IEnumerator Init(SoundEffect soundType)
    {
        audioSource.clip = GetAudioClip(soundType);
        // Mute and volume are copied once, when playback starts, so a settings change during the
        // clip does not affect it.
        audioSource.mute = GameManagersScript.Settings.isMuted;
        audioSource.volume = GameManagersScript.Settings.soundVolume;
        // Looping is forced off because the wait below ends only when isPlaying turns false, and a
        // looping clip would keep the coroutine waiting.
        audioSource.loop = false;
        audioSource.Play();

        // The predicate is checked again each frame, and the coroutine resumes on the first frame
        // where the source is no longer playing.
        yield return new WaitWhile(() => audioSource.isPlaying);
        // GetComponent returns the first SoundEffectScript on this GameObject, which is then
        // handed to DeleteSoundEffect.
        SoundManagerScript.DeleteSoundEffect(GetComponent<SoundEffectScript>());
    }

    /// <summary>
    /// Maps each enum value to a path under a Resources folder and loads the clip at call time. A
    /// value with no matching case, or a path with no asset behind it, leaves result null.
    /// </summary>
    AudioClip GetAudioClip(SoundEffect soundType)
    {
        AudioClip result = null;
        switch (soundType)
        {
            case SoundEffect.Click_1:
                result = Resources.Load("Sound/DM-CGS-19") as AudioClip;
                break;
            case SoundEffect.Click_2:
                result = Resources.Load("Sound/DM-CGS-21") as AudioClip;
                break;
            case SoundEffect.HelperBabaOpen:
                result = Resources.Load("Sound/DM-CGS-47") as AudioClip;
                break;
            case SoundEffect.AlbumList:
                result = Resources.Load("Sound/DM-CGS-20") as AudioClip;
                break;
            case SoundEffect.PuzzleClassicUp:
                result = Resources.Load("Sound/Puzzle_Other_GemFall_Gem_Fall_14") as AudioClip;
                break;
            case SoundEffect.PuzzleClassicDown:
                result = Resources.Load("Sound/interface_Design_Plastic_Complex_04") as AudioClip;
                break;
            case SoundEffect.CellStatusTrue:
                result = Resources.Load("Sound/interface_Design_Plastic_Complex_03") as AudioClip;
                break;
            case SoundEffect.Swap1:
                result = Resources.Load("Sound/Puzzle_Swap_Simple_Simple_03") as AudioClip;
                break;

            case SoundEffect.Win:
                result = Resources.Load("Sound/Puzzle_Jingle_Positive_Positive_09") as AudioClip;
                break;
            case SoundEffect.Lose:
                result = Resources.Load("Sound/Puzzle_Jingle_Negative_Negative_04") as AudioClip;
                break;
            case SoundEffect.Continue:
                result = Resources.Load("Sound/Puzzle_Spell_AddTime_Add_Time_01") as AudioClip;
                break;
            case SoundEffect.star1:
                result = Resources.Load("Sound/Puzzle_Stars_Stars_Stars_03_03") as AudioClip;
                break;
            case SoundEffect.star2:
                result = Resources.Load("Sound/Puzzle_Stars_Stars_Stars_04_03") as AudioClip;
                break;
            case SoundEffect.star3:
                result = Resources.Load("Sound/Puzzle_Stars_Stars_Stars_05_03") as AudioClip;
                break;
            case SoundEffect.buy:
                result = Resources.Load("Sound/interface_Music_Positive_Digital_04") as AudioClip;
                break;
            case SoundEffect.error:
                result = Resources.Load("Sound/DM-CGS-29") as AudioClip;
                break;
            case SoundEffect.ПЫНЬ:
                // The generic overload returns an AudioClip directly instead of casting, and it
                // still gives null if nothing loads.
                result = Resources.Load<AudioClip>("Sound/PUIN");
                break;
            case SoundEffect.bonus:
                result = Resources.Load("Sound/Puzzle_Spell_SkillActivation_Skill_Activation_04") as AudioClip;
                break;
            case SoundEffect.topPlayer:
                result = Resources.Load("Sound/DM-CGS-39") as AudioClip;
                break;
            // gift loads the same clip as star1.
            case SoundEffect.gift:
                result = Resources.Load("Sound/Puzzle_Stars_Stars_Stars_03_03") as AudioClip;
                break;
            case SoundEffect.fireworks:
                result = Resources.Load("Sound/Rumble Fireworks - Nova Sound") as AudioClip;
                break;
            case SoundEffect.vay1:
                result = Resources.Load("Sound/vay1") as AudioClip;
                break;
            case SoundEffect.vay2:
                result = Resources.Load("Sound/vay2") as AudioClip;
                break;
            case SoundEffect.vay3:
                result = Resources.Load("Sound/vay3") as AudioClip;
                break;
        }
        return result;
    }
}
