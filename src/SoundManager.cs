/*
 * Plays looping music and one-shot effects through this object's AudioSource, all gated by
 * isSoundPlay. Its parameterless methods are the targets of the GameManager's SendMessage calls
 * such as "onNumberTouchedPlay", which are matched by method name, so renaming them breaks those
 * calls. It also keeps an unlocked-level count in PlayerPrefs, capped at maxLevels.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioClip backGroundMusic;
	public AudioClip onTouchEnd;
	public AudioClip onWrongTouch;
	public AudioClip mainMenuBackgroundMusic;
	public AudioClip numberTouched;
	private int unlockedLevels;
	private int maxLevels;
	public bool isSoundPlay=true;
	// Use this for initialization
	void Start () {
		// Defaults to 1 when the key has never been saved.
		unlockedLevels=PlayerPrefs.GetInt("Unlocked Levels",1);
		maxLevels=24;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public int getUnlockedLevels(){
		return unlockedLevels;
	}

	public void increaseUnlockedLevels(){
		if (unlockedLevels < maxLevels) {
			 // Increments the saved value rather than the field, then writes and saves it.
			 unlockedLevels= PlayerPrefs.GetInt("Unlocked Levels",1)+1;
			PlayerPrefs.SetInt("Unlocked Levels",unlockedLevels);
			PlayerPrefs.Save();
		}  
	}

	void backGroundMusicPlay(){
		playMusic (backGroundMusic);
	}

	void onNumberTouchedPlay(){
		if (isSoundPlay) {
			gameObject.GetComponent<AudioSource>().PlayOneShot(numberTouched);
		}
	}

	void onTouchEndPlay(){
		if (isSoundPlay) {
			gameObject.GetComponent<AudioSource>().PlayOneShot(onTouchEnd);
		}
	}

	void onWrongTouchPlay(){
		if (isSoundPlay) {
			gameObject.GetComponent<AudioSource>().PlayOneShot(onWrongTouch);
		}
	}

	void stopBackGroundMusic(){
		if (isSoundPlay) {
			gameObject.GetComponent<AudioSource>().Stop();
		}
	}

	void mainMenuBackgroundMusicPlay(){
		playMusic (mainMenuBackgroundMusic);
	}

	/// <summary>
	/// Turning sound back on always starts the main menu music, whatever screen is showing.
	/// </summary>
	public void setSoundPlay(){
		isSoundPlay=!isSoundPlay;
		if (!isSoundPlay) {
			gameObject.GetComponent<AudioSource> ().Stop ();
		} else {
			mainMenuBackgroundMusicPlay();
		}
	}
	void playMusic(AudioClip musicClip){
		if (isSoundPlay) {
			// The same clip already playing is left alone, so repeated calls don't restart it.
			if((gameObject.GetComponent<AudioSource>().clip == musicClip) && gameObject.GetComponent<AudioSource>().isPlaying)
				return;
			stopBackGroundMusic();
			gameObject.GetComponent<AudioSource>().clip=musicClip;
			gameObject.GetComponent<AudioSource>().loop=true;
			gameObject.GetComponent<AudioSource>().Play();
		}
	}
}
