/*
 * Plays one-shot effects and looping sounds such as background music from a fixed pool of 20
 * AudioSources on one persistent object, using clips preloaded from Resources by the file names in
 * SoundTable. Each play takes a source from the pool, and a coroutine returns it: one-shots after
 * the clip's length, loops once their kind leaves mLoopPlaySoundList. Stopping a loop only removes
 * its kind from that set; the coroutine notices on a later frame, fades music out and then stops.
 * A saved on/off setting blocks every new play while sound is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    public bool EnableSound { get { return mEnableSound; } }

    private const float mBgmFadeTime = 0.5f;

    private bool mEnableSound = false;
    private Dictionary<string, AudioClip> mAudioClip = new Dictionary<string, AudioClip>();
    private Queue<AudioSource> mAudioSourcePool = new Queue<AudioSource>();
    private HashSet<SoundKind> mLoopPlaySoundList = new HashSet<SoundKind>();

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        PreLoadAudioSource();

        mEnableSound = PlayerPrefs.GetInt("Sound", 1) > 0;

        PreLoadAudioClips();

        DontDestroyOnLoad(gameObject);
    }
    void PreLoadAudioSource()
    {
        // The pool has a fixed size: when all 20 sources are busy, GetAudioSource returns null and
        // the play call returns 0 without sound.
        for (int i = 0; i < 20; i++)
        {
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            mAudioSourcePool.Enqueue(audioSource);
        }
    }
    AudioSource GetAudioSource()
    {
        if (mAudioSourcePool.Count > 0)
            return mAudioSourcePool.Dequeue();

        return null;
    }
    void PreLoadAudioClips()
    {
        List<SoundData> soundList = SoundTable.Instance.GetSoundList();
        for (int index = 0; index < soundList.Count; index++)
        {
            SoundData soundData = soundList[index];
            if (string.IsNullOrEmpty(soundData.FileName) == false)
            {
                // Clips are keyed by file name, so kinds that share a file share one clip. A file
                // that fails to load is skipped, and its kinds play nothing.
                AudioClip audioClip = Resources.Load<AudioClip>("Sound/" + soundData.FileName);
                if (audioClip != null)
                    mAudioClip[soundData.FileName] = audioClip;
            }
        }
    }

    public void ToggleSound()
    {
        mEnableSound = (mEnableSound == false);
        PlayerPrefs.SetInt("Sound", mEnableSound ? 1 : 0);
        PlayerPrefs.Save();

        // Turning sound on always starts the main menu music, whatever screen is showing; turning
        // it off ends every loop, with its fade.
        if (mEnableSound)
            PlayBGM(SoundKind.BGM_MAINMENU);
        else
            StopAllLoopSound();
    }

    bool IsBGM(SoundKind kind)
    {
        switch (kind)
        {
            case SoundKind.BGM_MAINMENU:
            case SoundKind.BGM_GAMEPLAY:
            case SoundKind.BGM_GAMEOVER:
            case SoundKind.BGM_GAMEOVER2:
                return true;
            default:
                return false;
        }
    }

    public void PlayBGM(SoundKind kind)
    {
        // A request for the music already playing is ignored, so that music does not restart. Any
        // other music is faded out while the new one fades in.
        if (mLoopPlaySoundList.Contains(kind))
            return;

        StopLoopSound(SoundKind.BGM_MAINMENU);
        StopLoopSound(SoundKind.BGM_GAMEPLAY);
        StopLoopSound(SoundKind.BGM_GAMEOVER);
        StopLoopSound(SoundKind.BGM_GAMEOVER2);
        PlayLoopSound(kind);
    }
    public float PlayLoopSound(SoundKind kind, float delay = 0)
    {
        if (mEnableSound == false)
            return 0;

        if (kind == SoundKind.NONE)
            return 0;
        SoundData soundData = SoundTable.Instance.GetSoundData(kind);
        if (soundData == null)
            return 0;
        AudioClip clip = null;
        mAudioClip.TryGetValue(soundData.FileName, out clip);
        if (clip == null)
            return 0;

        AudioSource source = GetAudioSource();
        if (source == null)
            return 0;

        source.volume = soundData.Volume;
        source.pitch = soundData.Pitch;
        // StartCoroutine runs the coroutine up to its first yield at once, so the kind is in
        // mLoopPlaySoundList before this method returns and the check in PlayBGM sees it right
        // away.
        StartCoroutine(Co_PlayLoopSound(kind, source, clip, delay + soundData.Delay));
        // Returns how long until the first play of the clip ends at its pitch, counting both
        // delays; 0 means nothing was played.
        return clip.length / source.pitch + delay + soundData.Delay;
    }
    public void StopLoopSound(SoundKind kind)
    {
        if (mLoopPlaySoundList.Contains(kind) == false)
            return;

        mLoopPlaySoundList.Remove(kind);
    }
    public void StopAllLoopSound()
    {
        mLoopPlaySoundList.Clear();
    }
    IEnumerator Co_PlayLoopSound(SoundKind kind, AudioSource source, AudioClip clip, float delay)
    {
        mLoopPlaySoundList.Add(kind);

        if (delay > 0)
            yield return new WaitForSeconds(delay);

        source.clip = clip;
        source.loop = true;
        source.Play();

        float originalVolume = source.volume;
        if (IsBGM(kind))
        {
            float time = mBgmFadeTime;
            while (time > 0)
            {
                // Fades in over 0.5 s of unscaled time, unaffected by Time.timeScale. As time
                // falls from 0.5 to 0, the Lerp result rises from 0 to 1; for example, with 0.25 s
                // left the volume is half the table volume.
                source.volume = Mathf.Lerp(1, 0, time / mBgmFadeTime) * originalVolume;
                yield return null;
                time -= Time.unscaledDeltaTime;
            }
            source.volume = originalVolume;
        }

        while (mLoopPlaySoundList.Contains(kind))
        {
            yield return null;
        }

        if (IsBGM(kind))
        {
            float time = mBgmFadeTime;
            while (time > 0)
            {
                // The reverse ramp: with 0.5 s left the volume is full and at 0.25 s it is half,
                // fading to silence before Stop.
                source.volume = Mathf.Lerp(0, 1, time / mBgmFadeTime) * originalVolume;
                yield return null;
                time -= Time.unscaledDeltaTime;
            }
        }

        source.Stop();
        source.clip = null;
        // The source goes back to the pool only here, so a loop that is never stopped keeps its
        // source for good.
        mAudioSourcePool.Enqueue(source);
    }

    public float PlaySound(SoundKind kind, float delay = 0)
    {
        if (mEnableSound == false)
            return 0;

        if (kind == SoundKind.NONE)
            return 0;
        SoundData soundData = SoundTable.Instance.GetSoundData(kind);
        if (soundData == null)
            return 0;
        AudioClip clip = null;
        mAudioClip.TryGetValue(soundData.FileName, out clip);
        if (clip == null)
            return 0;

        AudioSource source = GetAudioSource();
        if (source == null)
            return 0;


        source.volume = soundData.Volume;
        // Brick breaks get a random pitch between 0.9 and 1.1 so that repeats vary. The return
        // value follows the pitch: a 1 s clip at 0.9 gives about 1.11 s, plus delays.
        if (kind == SoundKind.BREAK_BRICK_NORMAL)
            source.pitch = Random.Range(0.9f, 1.1f);
        else
            source.pitch = soundData.Pitch;
        StartCoroutine(CR_PlaySound(source, clip, delay + soundData.Delay));
        return clip.length / source.pitch + delay + soundData.Delay;
    }
    IEnumerator CR_PlaySound(AudioSource source, AudioClip clip, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        source.clip = clip;
        source.loop = false;
        source.Play();

        // The source is held for the clip's length at its pitch (a lower pitch plays longer) and
        // then returned, so it stays out of the pool while playing.
        yield return new WaitForSeconds(clip.length / source.pitch);

        source.clip = null;
        mAudioSourcePool.Enqueue(source);
    }
}
