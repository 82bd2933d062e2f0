/*
 * Plays background music that survives scene loads and spawns one-shot sound effects. Awake keeps
 * the first instance as a singleton and destroys later copies. Start shuffles the playlist and
 * starts a coroutine that plays one clip, waits for its length and moves to the next, reshuffling
 * after the last. Volume and mute come from GameManagersScript settings through the
 * onSettingsUpdate event. The static members assume Awake and Start have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SoundManagerScript : MonoBehaviour
{
    /// <summary>
    /// Static so that SoundSet can swap in its tagged AudioSource and static calls reach it without
    /// the instance.
    /// </summary>
    public static AudioSource soundSource;
    public GameObject SoundEffectObject;

    public static SoundManagerScript instance = null;

    private List<string> audioClips = new List<string>()
    {
        "Sound/background_music1",
        "Sound/background_music2",
        "Sound/background_music3"
    };

    private AudioClip currentAudioClip;

    private int currentAudioClipId;

    private IEnumerator playMusicCoroutine;

    /// <summary>
    /// Effects created by CreateSound and not yet passed to DeleteSoundEffect.
    /// </summary>
    private static List<SoundEffectScript> soundEffects;

    private static bool enableModuleLogs = false;

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
            EventManager.onSettingsUpdate.Subscribe(SetSoundSettings);
            DontDestroyOnLoad(transform.gameObject);
            soundEffects = new List<SoundEffectScript>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    private void Start()
    {
        soundSource = GetComponent<AudioSource>();
        // Starts silent and muted until SetSoundSettings applies the stored settings.
        soundSource.volume = 0f;
        soundSource.mute = true;

        audioClips = MixList(audioClips, true);
        playMusicCoroutine = PlayAudioClip(currentAudioClipId);
        StartCoroutine(playMusicCoroutine);
        
    }

    /// <summary>
    /// Reorders the list by repeatedly moving a random entry into a new list, which empties the
    /// input. With withFirstElement, the last entry is held out and put back at a random index
    /// starting from 1, so with two or more other clips it never plays first. After a full pass
    /// that entry is the clip just played. For three clips, two are shuffled and the held clip goes
    /// to index 1, in the middle.
    /// </summary>
    private List<string> MixList(List<string> list, bool withFirstElement)
    {
        if (enableModuleLogs)
            DgLog.Log(string.Format("<color=white>[Sound manager]</color> mix playlist (withFirstElement flag = {0})", withFirstElement));

        // An empty list is returned as it is.
        if (list.Count == 0)
        {
            return list;
        }

        List<string> newList = new List<string>();

        string firstElement = null;

        if (withFirstElement)
        {
            firstElement = list[list.Count - 1];
            list.Remove(firstElement);
        }

        var n = list.Count;

        for (var i = 0; i < n; i++)
        {
            newList.Add(list[UnityEngine.Random.Range(0, list.Count)]);
            list.Remove(newList[i]);
        }

        if (withFirstElement)
            newList.Insert(UnityEngine.Random.Range(1, newList.Count), firstElement);

        if (enableModuleLogs)
            DgLog.Log(string.Format("<color=white>[Sound manager]</color> finish mix playlist (withFirstElement flag = {0})", withFirstElement));

        return newList;
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    IEnumerator PlayAudioClip(int id)
    {
        soundSource.clip = Resources.Load<AudioClip>(audioClips[id]);
        soundSource.Play();

        if (enableModuleLogs)
            DgLog.Log("<color=white>[Sound manager]</color> start play audio clip with id: " + id);

        // Waits for the clip's length, then chains to the next clip, so the loop never ends on its
        // own.
        yield return new WaitForSeconds(soundSource.clip.length);
        PlayNextAudioClip();
    }

    private void PlayNextAudioClip()
    {
        if (enableModuleLogs)
            DgLog.Log("<color=white>[Sound manager]</color> try switch to next audio clip");

        // Stops the stored coroutine, which is the one making this call, before a new one replaces
        // it in playMusicCoroutine.
        StopCoroutine(playMusicCoroutine);
        currentAudioClipId++;

        // With three clips the ids run 0, 1, 2. Reaching 3 wraps back to 0 and reshuffles.
        if (currentAudioClipId > audioClips.Count - 1)
        {
            if (enableModuleLogs)
                DgLog.Log(string.Format("<color=white>[Sound manager]</color> reset playlist cause currentAudioClipId ({0}) is > audioClips.Count-1: ({1})",
                    currentAudioClipId,
                    audioClips.Count - 1));

            currentAudioClipId = 0;
            audioClips = MixList(audioClips, true);
        }

        playMusicCoroutine = PlayAudioClip(currentAudioClipId);
        StartCoroutine(playMusicCoroutine);
    }

    public static void SetSoundSettings()
    {
        if (enableModuleLogs)
            DgLog.Log("<color=white>[Sound manager]</color> load sound settings");

        soundSource.volume = GameManagersScript.Settings.musicVolume;
        soundSource.mute = GameManagersScript.Settings.isMuted;
    }

    public static void PlayMusic()
    {
        soundSource.Play();
    }

    public static void StopMusic()
    {
        soundSource.Stop();
    }

    public static void Mute()
    {
        if (enableModuleLogs)
            DgLog.Log("<color=white>[Sound manager]</color> switch mute to: " + !GameManagersScript.Settings.isMuted);

        // Only flips the flag. The onSettingsUpdate event then applies it to the music through
        // SetSoundSettings.
        GameManagersScript.Settings.isMuted = !GameManagersScript.Settings.isMuted;
        EventManager.onSettingsUpdate.Call();
    }

    public static void CreateSound(SoundEffect soundEffect)
    {
        if (enableModuleLogs)
            DgLog.Log("<color=white>[Sound manager]</color> create sound effect: " + soundEffect.ToString());

        // Spawned under the manager so it persists across scenes. Its Init coroutine also runs on
        // the manager.
        var soundEffectObject = Instantiate(instance.SoundEffectObject, instance.transform).GetComponent<SoundEffectScript>();
        instance.StartCoroutine(soundEffectObject.Init(soundEffect));

        soundEffects.Add(soundEffectObject);
    }

    private static void UpdateSoundEffectsSettings()
    {
        foreach (var effect in soundEffects)
        {
            effect.audioSource.mute = GameManagersScript.Settings.isMuted;
            soundSource.volume = GameManagersScript.Settings.musicVolume;
        }
    }

    /// <summary>
    /// Removes the effect from tracking before destroying its object.
    /// </summary>
    public static void DeleteSoundEffect(SoundEffectScript soundEffectObject)
    {
        soundEffects.Remove(soundEffectObject);
        Destroy(soundEffectObject.gameObject);
    }
}
