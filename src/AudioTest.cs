/*
 * Downloads an audio clip from URL when the scene starts, then each frame once the clip is ready
 * assigns it to audioSource and plays it whenever the source is idle, so the clip restarts after
 * each playthrough.
 */
using System.Collections;
using UnityEngine;

public class AudioTest : MonoBehaviour {
	
	public string URL;
	public AudioSource audioSource;
	
	private AudioClip audioClip;
	
	// Use this for initialization
	void Start(){
		StartCoroutine(LoadAudio(URL));
	}
	
	// Update is called once per frame
	void Update () {
		// audioClip stays null until the download succeeds, so nothing plays before then.
		if( audioClip != null && audioClip.isReadyToPlay ){
			Debug.Log("audioClip != null && audioClip.isReadyToPlay "+Time.timeSinceLevelLoad);
			PlayAudio();
		}
	}
	
	public void PlayAudio(){
		if( !audioSource.isPlaying && audioClip.isReadyToPlay ){
			Debug.Log("!audioSource.isPlaying && audioClip.isReadyToPlay "+Time.timeSinceLevelLoad);
			audioSource.clip = audioClip;
			audioSource.Play();	
		}	
	}

	private IEnumerator LoadAudio(string audioURL){		
		WWW loader = new WWW(audioURL);
		
		yield return loader;
		
		if( !string.IsNullOrEmpty(loader.error) || loader.audioClip == null ){
			Debug.Log("ERROR: "+loader.error);
		}
		else {
			audioClip = loader.GetAudioClip(false,true);
		}
	}

}
