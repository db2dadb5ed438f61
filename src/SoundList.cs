/*
 * Plays named one-shot and looping sounds from clips and sources set on a prefab, through one
 * persistent instance. Awake indexes clips by name and clones each looping source under this
 * object. Loops can then be started and stopped by name. Unknown names are ignored. Delayed play
 * and stop run as coroutines on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundList : MonoBehaviour
{
	private static SoundList _instance = null;

	/// <summary>
	/// Instantiating the prefab is what sets _instance, through the new object's Awake. Nothing is
	/// assigned here.
	/// </summary>
	public static void CreateSoundList() {
		if( _instance == null ) {
            DMAssetObject prefab_SoundList = FB2Resources.assetMng.LoadAsset<DMAssetObject>( "Assets/Common/sound/SoundList.prefab" );
            prefab_SoundList.Instantiate();
		}
	}

	public static SoundList instance {
		get {
			if( _instance == null ) {
				CreateSoundList();
			}
			return _instance;
		}
	}

	public AudioClip[] sounds;
	public AudioSource[] loopSounds;
	
	public Dictionary<string,AudioClip> soundDic = new Dictionary<string, AudioClip>();
	public Dictionary<string,AudioSource> loopSoundDic = new Dictionary<string, AudioSource>();
	
	void Awake() {
		foreach(AudioClip clip in sounds) {
			if(clip) {
				soundDic[clip.name] = clip;
			}
		}
		foreach(AudioSource source in loopSounds) {					
			if(source) {		
				AudioSource newSource = Instantiate(source);
				// Keyed by the prefab source's name, because Unity renames the clone.
				loopSoundDic[source.name] = newSource;
				newSource.transform.parent = transform;
			}
		}
		_instance = this;
	}

    void Start() {
        DMScene.DontDestroyOnScene(gameObject);
    }

    /// <summary>
    /// Only looping sounds are stopped. A one-shot name passes this check but does nothing. A delay
    /// of 0 or less stops the sound at once.
    /// </summary>
    public void StopSound(string name, float delay) {
        if (!(loopSoundDic.ContainsKey(name) || soundDic.ContainsKey(name))) {
            return;
        }
		if(delay > 0) {
			StartCoroutine( StopDelay( name, delay ) );
		} else {
			if (loopSoundDic.ContainsKey(name)) {
				loopSoundDic[name].Stop();
				loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
			}
		}
	}
	IEnumerator StopDelay(string name, float delay) {
		yield return new WaitForSeconds(delay);
		if (loopSoundDic.ContainsKey(name)) {
			loopSoundDic[name].Stop();		
			loopSoundDic[name].GetComponent<AudioSource>().enabled = false;
		}
	}

    /// <summary>
    /// A name found in both dictionaries plays as a one-shot. Loops are re-enabled here because
    /// stopping disables their AudioSource.
    /// </summary>
    public void PlaySound(string name, float volume) {
        if (soundDic.ContainsKey(name)) {
            GetComponent<AudioSource>().PlayOneShot(soundDic[name], volume);
        } else if (loopSoundDic.ContainsKey(name)) {
            var loopSource = loopSoundDic[name].GetComponent<AudioSource>();
            loopSource.enabled = true;
            loopSoundDic[name].Play();
            loopSoundDic[name].volume = volume;
        }
	}

	public void PlaySound(string name, float volume, float delay ) {
		if(delay == 0) {
			PlaySound( name, volume );
		} else {
			StartCoroutine( PlaySoundDelay( name, volume, delay ) );
		}
	}

	IEnumerator PlaySoundDelay(string name, float volume, float delay) {
		yield return new WaitForSeconds(delay);
        PlaySound(name, volume);
	}
}
