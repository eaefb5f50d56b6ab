using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HexFit;

	/// <summary>
	/// Persistent singleton that plays background music and one effect at a time, with an on/off
	/// setting saved in PlayerPrefs.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public enum SoundType{
			Button,
			PutShape,
			LevelComplete,
			Tip,
			Buy
		}

		public static SoundManager instance = null;     //Allows other scripts to call functions from SoundManager.             

		public AudioSource musicSource;
		public AudioSource efxSource;

		public AudioClip buttonClip;
		public AudioClip putShapeClicp;
		public AudioClip levelCompleteClip;
		public AudioClip tipClip;
		public AudioClip buyClip;

		public bool soundEnabled = true;
    

		//Awake is always called before any Start functions.
		void Awake()
		{
			
			//Check if instance already exists
			if (instance == null)
			
				//if not, set instance to this
				instance = this;
			
			//If instance already exists and it's not this:
			else if (instance != this)
				
				//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a SoundManager.
				Destroy(gameObject);    
			
			//Set SoundManager to DontDestroyOnLoad so that it won't be destroyed when reloading our scene.
			DontDestroyOnLoad(gameObject);
		}

		IEnumerator Start(){
			// Music waits until the splash screen is gone before it starts.
			while (Application.isShowingSplashScreen) {
				yield return null;
			}
			// Sound defaults to on (1) when no setting has been saved. A single flag controls both
			// music and effects.
			soundEnabled = System.Convert.ToBoolean (PlayerPrefs.GetInt (GameConsts.MUSIC_SETTING, 1));
			if (soundEnabled) {
				musicSource.Play ();
			} else {
				musicSource.Stop ();
			}
		}
			
		// Play a single clip through the sound effects source.
		public void PlayEffect (SoundType sound = SoundType.Button)
		{
			// When sound is off, no effect plays at all.
			if (!soundEnabled) {
				return;
			}
			//Set the clip of our efxSource audio source to the clip passed in as a parameter.
			switch (sound) {
			case SoundType.Button:
				// Every effect shares efxSource, so a new effect cuts off the one already playing.
				efxSource.clip = buttonClip;
				break;
			case SoundType.PutShape:
				efxSource.clip = putShapeClicp;
				break;
			case SoundType.LevelComplete:
				efxSource.clip = levelCompleteClip;
				break;
			case SoundType.Tip:
				efxSource.clip = tipClip;
				break;
			case SoundType.Buy:
				efxSource.clip = buyClip;
				break;
			default:
				break;
			}

			//Play the clip.
			efxSource.Play ();
		}

		public void EnableSound(bool enable){
			// The setting is written and music restarted only when the value really changes.
			if (enable != soundEnabled) {
				PlayerPrefs.SetInt (GameConsts.MUSIC_SETTING, System.Convert.ToInt32 (enable));
				soundEnabled = enable;
				if (soundEnabled) {
					musicSource.Play ();
				} else {
					musicSource.Stop ();
				}
			}
		}

		public void StopBGM(){
			// These music controls do nothing while sound is disabled, so they never start music
			// against the saved setting.
			if (soundEnabled) {
				musicSource.Stop ();
			}
		}

		public void PlayBGM(){
			if (soundEnabled) {
				musicSource.Play ();
			}
		}

		public void PauseBGM(){
			if (soundEnabled) {
				musicSource.Pause ();
			}
		}

		public void ResumeBGM(){
			if (soundEnabled) {
				musicSource.UnPause ();
			}
		}

	}
