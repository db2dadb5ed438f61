using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sound 매니져
/// </summary>
public class soundMgr : MonoBehaviour {

    /// <summary>
    /// 사운드 갯수
    /// </summary>
    public AudioClip[] sounds;
    /// <summary>
    /// Loop 성격의 오디오체크, 오디오소스 포함
    /// </summary>
    public AudioSource[] loopSounds;

    /// <summary>
    /// 사운드 딕셔너리 
    /// </summary>
	public Dictionary<string, AudioClip> soundDic = new Dictionary<string, AudioClip>();
    /// <summary>
    /// 루프사운드 딕셔너리
    /// </summary>
	public Dictionary<string, AudioSource> loopSoundDic = new Dictionary<string, AudioSource>();

    static soundMgr _instance = null;

    /// <summary>
    /// Sound List 를 메모리로 로드하는 함수
    /// 
    /// - 사운드매니져는 사운드가 필요하면 항상 참조하기때문에 SoundList가 로드되어있는지 꼭 체크하고, 없다면 이 함수로 로딩처리하는 게 좋겠음
    /// </summary>
    public static void CreateSoundList()
    {
        // The instantiated SoundList prefab is expected to carry this component, whose Awake
        // assigns _instance.
        if (!_instance)
        {
            GameObject soundList = Resources.Load("prefab/sound/SoundList") as GameObject;
            GameObject.Instantiate(soundList, Vector3.zero, Quaternion.identity);
        }
    }
    public static soundMgr instance {
        get {
            if (_instance == null)
            {
                CreateSoundList();
            }
            return _instance;
        }
    }

    void Awake()
    {
        foreach (AudioClip audioClip in sounds)
        {
            if (audioClip) {
                // Clips are keyed by asset name; a later clip with the same name replaces an
                // earlier one.
                soundDic[audioClip.name] = audioClip;
            }
        }

        foreach (AudioSource audioSource in loopSounds)
        {
            if (audioSource)
            {
                // Loop sources are cloned under this manager, so the dictionary holds the clones
                // and the prefab sources stay untouched.
                loopSoundDic[audioSource.name] = AudioSource.Instantiate(audioSource);
                loopSoundDic[audioSource.name].transform.parent = this.transform;
            }
        }

        // Assigned after both dictionaries are filled so the instance getter never returns a
        // half-built manager.
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        DMScene.DontDestroyOnScene(this.gameObject);
    }

    /// <summary>
    /// 사운드 스탑 처리를 하는 함수.
    /// </summary>
    /// <param name="name">
    /// string	-	사운드파일 명
    /// </param>
    /// <param name="delay">
    /// float	-	딜레이 (초)
    /// </param>
	public void StopSound(string name, float delay)
	{
        // Unknown names are ignored; one-shot clips pass this check but have nothing to stop
        // below.
        if (!loopSoundDic.ContainsKey(name) && !soundDic.ContainsKey(name))
        {
            return;
        }

        if(delay > 0)
        {
            StartCoroutine(StopDelay(name, delay));
        }
        else
        {
            if (loopSoundDic.ContainsKey(name))
            {
                loopSoundDic[name].Stop();
                loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
            }
        }
	}

    IEnumerator StopDelay(string name, float delay)
    {
        yield return new WaitForSeconds(delay);

        // One-shot names pass StopSound's check but have no loop source to stop.
        if (loopSoundDic.ContainsKey(name))
        {
            loopSoundDic[name].Stop();
            loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
        }
    }

    /// <summary>
    /// 사운드 플레이 처리를 하는 하는 함수
    /// </summary>
    /// <param name="name">
    /// string   -		사운드 파일명
    /// </param>
    /// <param name="volume">
    /// float    -		볼륨. 0 <= float <= 1
    /// </param>
    public void PlaySound(string name, float volume)
	{	
		// One-shot clips take priority: a name in both dictionaries always plays as a one-shot.
		if (soundDic.ContainsKey(name)) {
            GetComponent<AudioSource>().PlayOneShot (soundDic [name], volume);
		} else if (loopSoundDic.ContainsKey(name)) {
			// Re-enables the source that StopSound disabled before playing it again.
			loopSoundDic[name].GetComponent<AudioSource>().enabled = true;
			loopSoundDic[name].Play();
			loopSoundDic[name].volume = volume;
		}
	}

    /// <summary>
    /// 사운드 재생에 딜레이를 이 곳에서 처리
    /// </summary>
    /// <param name="name">
    /// 사운드 명(사운드리스트에 로딩되있어야 함)
    /// </param>
    /// <param name="volume">
    /// float - 볼륨
    /// </param>
    /// <param name="delay">
    /// float - 딜레이(초)
    /// </param>
    public void PlaySound(string name, float volume, float delay)
    {
        // Only an exact zero plays immediately; any other delay, even negative, goes through the
        // coroutine.
        if(delay == 0)
        {
            PlaySound(name, volume);
        }
        else
        {
            StartCoroutine(PlaySoundDelay(name, volume, delay));
        }
    }

    /// <summary>
    /// 사운드 코루틴
    /// </summary>
    /// <param name="name">
    /// 사운드 명(사운드리스트에 로딩되있어야 함)
    /// </param>
    /// <param name="volume">
    /// float - 볼륨
    /// </param>
    /// <param name="delay">
    /// float - 딜레이(초)
    /// </param>
    IEnumerator PlaySoundDelay(string name, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(name, volume);
    }
	
    ///<summary>
    ///배경음 음소거여부를 설정한다.
    ///</summary>
    public void setMusicMute(bool mute)
    {
        foreach(AudioSource audioSource in loopSounds)
        {
            if(audioSource)
            {
                // Indexes by the original source names, which match the clone keys built in Awake.
                loopSoundDic[audioSource.name].mute = mute;
            }
        }
    }

    ///<summary>
    ///효과음 음소거여부를 설정한다.
    ///</summary>
    public void setSoundMute(bool mute)
    {
        // Mutes only the shared one-shot source, leaving looping music untouched.
        GetComponent<AudioSource>().mute = mute;
    }
}
