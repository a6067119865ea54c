using UnityEngine;

public class MusicManager : MonoBehaviour {
    private static GameObject gameMusicController;//，游戏音乐播放器
    private static GameObject gameSoundController;// 游戏声音播放器
    public static bool isSoundEnable; // 是否允许声音
    public static bool isMusicEnable; // 是否允许音乐
    private static AudioSource _backMusicSource=null;// 音乐播放器
    private static AudioSource _SoundSource=null;//声音播放器
    // 音频
    private static AudioClip[] clip = new AudioClip[2];
    private static int curClipIndex=0;
    /// <summary>
    /// Must be called once before any other method here; the static sources are null until then,
    /// and a second call creates duplicate players.
    /// </summary>
    static public void InitSoundInfo()
    {
        gameMusicController = new GameObject();
        gameSoundController = new GameObject();
        // Both players survive scene loads so music keeps playing across scenes.
        DontDestroyOnLoad(gameMusicController);
        DontDestroyOnLoad(gameSoundController);
        _backMusicSource = gameMusicController.AddComponent<AudioSource>(); // 音乐播放器
		_backMusicSource.loop = true;
        _SoundSource = gameSoundController.AddComponent<AudioSource>(); // 声音播放器
        
        // Missing prefs default to 1, so sound and music start enabled.
        isSoundEnable = System.Convert.ToBoolean(PlayerPrefs.GetInt("isSoundEnable", 1)); // 从本地读取 声音开关
        isMusicEnable = System.Convert.ToBoolean(PlayerPrefs.GetInt("isMusicEnable", 1));// 从本地读取 音乐开关

        clip[0] = Resources.Load("sound/UiGMG") as AudioClip;
        clip[1] = Resources.Load("sound/GameBMG") as AudioClip;
        curClipIndex = 0;
        _backMusicSource.clip = clip[0];
        PlayMusic(0);
    }

    /// <summary>
    /// Plaies the music.
    /// </summary>
    /// <param name="index">Clip index.</param>
    static public void PlayMusic(int index)
    {
        // The clip is swapped only when the index changes, also while music is off, so turning it
        // on plays the track last asked for; Play restarts the current clip from the start.
        if (curClipIndex != index)
        {
            curClipIndex=index;
            _backMusicSource.clip = clip[curClipIndex];
        }
        if (isMusicEnable)
        {
            _backMusicSource.Play();
        }
    }


    /// <summary>
    /// Plaies the sound.
    /// </summary>
    /// <param name="soundPath">Sound path.</param>
    static public void PlaySound(string soundPath)
    {
        if (isSoundEnable) { 
                // Loaded from Resources on every call; a missing path yields a null clip.
                AudioClip sound = Resources.Load(soundPath) as AudioClip;
				_SoundSource.PlayOneShot( sound);
        }
    }


    /// <summary>
    /// Stops the music.
    /// </summary>
    static public void StopMusic()
    {
        if (_backMusicSource.isPlaying)
        {
            _backMusicSource.Stop();
        }
    }

    /// <summary>
    /// Stops the sound.
    /// </summary>
    static public void StopSound()
    {
		// Stop only cuts off PlayOneShot sounds on this source while it is playing.
		if (_SoundSource.isPlaying)
        {
			_SoundSource.Stop();
        }
    }
    // 切换声音开关
    static public void ChangeSoundEnable()
    {
        // Stops sound before the flag flips so nothing is left playing after muting.
        int soundValue = 1;
        if (isSoundEnable) { 
            StopSound();    
            soundValue = 0;         
        }
        isSoundEnable = !isSoundEnable;
        PlayerPrefs.SetInt("isSoundEnable", soundValue);
        PlayerPrefs.Save();
    }

    static public void ChangeMusicEnable()
    {
        int musicValue = 1;
        isMusicEnable = !isMusicEnable;
        if (!isMusicEnable)
        {
            StopMusic();
            musicValue = 0;
        }else
        {
            // Turning music on plays whichever clip was last asked for.
            PlayMusic(curClipIndex);
        }
        PlayerPrefs.SetInt("isMusicEnable", musicValue);
        PlayerPrefs.Save();
    }
}
