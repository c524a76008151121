/*
 * Plays music and sound effects from one persistent object that keeps a pool of AudioSources for
 * each clip. Awake keeps the first instance and builds eight sources for every assigned clip under
 * "Music" and "Sound" children. It stores the pools in static dictionaries keyed by lowercase clip
 * name, so the static play, stop and switch members find clips only after Awake has run. Sound
 * effects take any idle source from their pool. Music always uses the first source of its pool and
 * remembers the current track name so it can be stopped or resumed later.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundController : BaseObject {

    public enum soundName { ach, buttonclick}
    public enum musicName { mainTheme, win, loose,menuTheme }

    /// <summary>
    /// Pool size per clip, which also caps how many copies of one effect can overlap: a ninth
    /// SoundPlay while eight copies play returns false.
    /// </summary>
    public  const int maxSourcesPerSound = 8;
    
    public static SoundController runtime;


    public AudioClip[] music;
    public AudioClip[] sound;

    private static Dictionary<string, List<AudioSource>> soundDict = new Dictionary<string, List<AudioSource>>();
    private static Dictionary<string, List<AudioSource>> musicDict = new Dictionary<string, List<AudioSource>>();

    static bool isSoundOn;
    static bool isMusicOn;

    static string curMusicName;



    void Awake() {

        // A later instance destroys itself, so the static dictionaries keep pointing at the
        // sources under the first one.
        if (runtime != null) {
            GameObject.DestroyImmediate(gameObject);
            return;
        }

        runtime = this;
        
        DontDestroyOnLoad(gameObject);
        GameObject       musicOBJ    = new GameObject("Music");
        GameObject       soundOBJ    = new GameObject("Sound");
        musicOBJ.transform.parent   = this.transform;
        soundOBJ.transform.parent   = this.transform;
        
        // Clearing before filling means only this instance's clips are registered in the shared
        // static dictionaries.
        soundDict.Clear();
        musicDict.Clear();
        foreach(AudioClip clip in music) {
            AddNewClip(clip, musicOBJ.transform, musicDict);
        }
        foreach(AudioClip clip in sound) {
            AddNewClip(clip, soundOBJ.transform, soundDict);
        }

        curMusicName = string.Empty;
        // Awake turns both switches on, overriding any value set through SoundSwitch or
        // MusicSwitch before it ran.
        isSoundOn = true;
        isMusicOn = true;
    }

    private void AddNewClip(AudioClip clip, Transform parent, Dictionary<string, List<AudioSource>> container) {
        List<AudioSource> newList   = new List<AudioSource>();
        for(int i = 0 ; i < maxSourcesPerSound ; ++i) {
            GameObject sourceObj    = new GameObject(clip.name + "_" + i.ToString());
            sourceObj.transform.parent  = parent;
            AudioSource source          = sourceObj.AddComponent<AudioSource>();
            source.clip                 = clip;
            source.playOnAwake          = false;
            source.volume               = 1.0f;
            source.loop                 = true;
            newList.Add(source);
        }
        // Lowercase keys make lookups ignore case, so a second clip with the same name (for
        // example "Win" and "win") replaces the first pool.
        container[clip.name.ToLower()]  = newList;
    }

    public static bool SoundPlay(soundName sName) {
        return SoundPlay( sName.ToString(), false);
    }

    /// <summary>
    /// Returns false when sound is off, the name is unknown, or every source in the pool is busy;
    /// loop is set after Play, replacing the true set at creation.
    /// </summary>
    public static bool SoundPlay(string sName, bool isLooped = false) {
        if (isSoundOn == false) return false;

        if (!soundDict.ContainsKey(sName.ToLower())) return false;  

        foreach ( AudioSource source in soundDict[sName.ToLower()]) {
            if (!source.isPlaying) {
                source.Play();
                source.loop = isLooped;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stops only the first playing copy on each call.
    /// </summary>
    public static bool SoundStop(string sName) {
        if (isSoundOn == false) return false;

        if ( !soundDict.ContainsKey(sName.ToLower())) return false; 

        foreach (AudioSource source in soundDict[sName.ToLower()]) {
            if (source.isPlaying) {
                source.Stop();
                return true;
            }
        }
        return false;
    }

    public static void MusicPlay(musicName mName) {
        MusicPlay(mName.ToString(), true);
    }

    public static void MusicPlay(string mName, bool mustStopPrev = true) {

        // While music is off only the name is stored, so turning music back on starts this track.
        if (isMusicOn == false)  {
            curMusicName = mName.ToLower();
            return;
        }

        // A request for the track that is already playing leaves it running instead of restarting
        // it.
        if (curMusicName == mName.ToLower() && musicDict.ContainsKey(mName.ToLower()) &&
                musicDict[mName.ToLower()][0].isPlaying) return;

        // The previous track stops before the new name is checked, so an unknown name still
        // silences current music while curMusicName keeps the old value.
        if (curMusicName != string.Empty && mustStopPrev) {
            MusicStop(curMusicName);
        }

        if (!musicDict.ContainsKey(mName.ToLower())) return;
        if(mustStopPrev) {
            curMusicName = mName.ToLower();
            musicDict[mName.ToLower()][0].loop = true;
        }

        // Without mustStopPrev the clip plays once at half volume alongside the current track, and
        // curMusicName is unchanged, so MusicStop() and MusicSwitch still target the main track.
        if(!mustStopPrev) {
            musicDict[mName.ToLower()][0].loop = false;
            musicDict[mName.ToLower()][0].volume = 0.5f;
        }

        musicDict[mName.ToLower()][0].Play();
    }

    public static void MusicStop(musicName mName) {
        if (isMusicOn == false) return;

        MusicStop (mName.ToString());
    }

    public static void MusicStop(string mName) {
        if (isMusicOn == false) return;

        if (!musicDict.ContainsKey(mName.ToLower())) return;  

        musicDict[mName.ToLower()][0].Stop();
    }

    /// <summary>
    /// Stops the remembered track; with curMusicName empty, no key matches and nothing happens.
    /// </summary>
    public static void MusicStop() {
        if (isMusicOn == false) return;

        if (!musicDict.ContainsKey(curMusicName) || musicDict[curMusicName].Count == 0 
                || musicDict[curMusicName][0] == null)  return;  

        musicDict[curMusicName][0].Stop();
    }

    /// <summary>
    /// The setter stores the flag even before any instance exists; turning sound off stops every
    /// effect source, and turning it on resumes nothing.
    /// </summary>
    public static bool SoundSwitch {
        set { 
            isSoundOn = value;
            if (runtime == null) return;
            if (isSoundOn == false) {
                foreach (List<AudioSource> array in soundDict.Values) {
                    foreach (AudioSource source in array) {
                        if (source != null) source.Stop();
                    }
                }
            }
        }

        get { return isSoundOn; }
    }

    /// <summary>
    /// Turning music on replays curMusicName, such as a track requested while music was off; if the
    /// name is empty, MusicPlay finds no entry and returns.
    /// </summary>
    public static bool MusicSwitch {
        set { 
            isMusicOn = value;

            if (runtime == null) return;

            if (isMusicOn == false) {
                foreach (List<AudioSource> list in musicDict.Values) {
                    foreach (AudioSource source in list) {
                        if (source != null && source.isPlaying) source.Stop();
                    }
                }
            } else {
                MusicPlay(curMusicName);
            }
        }

        get { return isMusicOn; }
    }
}
