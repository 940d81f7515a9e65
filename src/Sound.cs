/*
 * Keeps one Sound alive across scenes and sends every effect, loop, ambience and playlist change
 * through MasterAudio. The first instance to wake becomes Get, and any later copy destroys its own
 * object. Effects take the SFX volume set when they start, so ChangeSFXVolume leaves sounds
 * already playing as they were. Looping 3D sounds that follow a transform are listed for
 * StopGameLoops, while the chapter ambience is kept apart in mAmbient.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

// The audio manager: sound effects, the music playlists and the chapter ambience, played through
// MasterAudio at the volumes the options set (kept in PlayerPrefs "SFX" and "MUSIC").
public class Sound : MonoBehaviour
{
    public enum MusicClip { Shop, BossFight, Chapter0, Chapter1, Chapter2 }

    private static Sound sInstance;
    public static Sound Get { get { return sInstance; } }

    private float mSFXVolume = 1f;
    private float mMusicVolume = 1f;
    private MusicClip? mMusic;
    private PlaySoundResult mAmbient;
    private List<PlaySoundResult> mLoops = new List<PlaySoundResult>();

    void Awake()
    {
        if (sInstance != null && sInstance != this)
        {
            // Removes the whole duplicate object at once, before it can overwrite the instance or
            // the volumes.
            DestroyImmediate(gameObject, true);
            return;
        }

        DontDestroyOnLoad(this);
        sInstance = this;

        mSFXVolume = PlayerPrefs.GetFloat("SFX", 1f);
        // This goes through ChangeMusicVolume so that MasterAudio's playlist volume takes the
        // saved value too.
        ChangeMusicVolume(PlayerPrefs.GetFloat("MUSIC", 1f));
    }

    public void Play(string sound)
    {
        MasterAudio.PlaySound(sound, mSFXVolume);
    }

    public void Play3D(string sound, Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3(sound, position, mSFXVolume);
    }

    public void Play3D(string sound, Transform target, bool loop)
    {
        Play3DAndReturnSoundResult(sound, target, loop);
    }

    // Loops are kept until Stop, StopGameLoops or their result's ActingVariation.Stop.
    public PlaySoundResult Play3DAndReturnSoundResult(string sound, Transform target, bool loop)
    {
        PlaySoundResult result = MasterAudio.PlaySound3DFollowTransform(sound, target, mSFXVolume, loop);
        if (loop && result != null)
        {
            mLoops.Add(result);
        }
        return result;
    }

    public void Stop(string sound)
    {
        MasterAudio.StopAllOfSound(sound);
    }

    public void StopGameLoops()
    {
        foreach (PlaySoundResult loop in mLoops)
        {
            loop.ActingVariation.Stop(false, false);
        }
        mLoops.Clear();
    }

    public void PlayChapterAmbient()
    {
        StopAmbient();
        // Chapter 2 plays group AMB_Chapter2, looped until StopAmbient, which runs first so that
        // two ambiences never overlap.
        mAmbient = MasterAudio.PlaySound("AMB_Chapter" + Global.Get.CurrentChapter, mSFXVolume, true);
    }

    public void StopAmbient()
    {
        if (mAmbient != null)
        {
            mAmbient.ActingVariation.Stop(false, false);
            mAmbient = null;
        }
    }

    // The map plays the menus' music, a level its chapter's.
    public void PlayLevelMusic(string levelName)
    {
        // Enum arithmetic: Chapter0 + 2 is Chapter2, so chapters 0 to 2 each pick their own clip
        // without restarting one already playing.
        PlayMusicClip(levelName == Global.MAP ? MusicClip.Shop : MusicClip.Chapter0 + Global.Get.CurrentChapter, false);
    }

    // Without restart, a clip already playing goes on.
    public void PlayMusicClip(MusicClip clip, bool restart = true)
    {
        // mMusic starts null, so the first call always changes playlist, even without restart.
        if (!restart && mMusic == clip)
        {
            return;
        }
        mMusic = clip;
        MasterAudio.ChangePlaylistByName(clip.ToString());
    }

    public void Mute()
    {
        MasterAudio.MuteEverything();
    }

    public void Unmute()
    {
        MasterAudio.UnmuteEverything();
    }

    public void ChangeSFXVolume(float value)
    {
        mSFXVolume = value;
    }

    public void ChangeMusicVolume(float value)
    {
        mMusicVolume = value;
        MasterAudio.PlaylistMasterVolume = value;
    }

    public float GetSFXVolume()
    {
        return mSFXVolume;
    }

    public float GetMusicVolume()
    {
        return mMusicVolume;
    }
}
