/*
 * Shows the review of one answered challenge question. Init colors the star by correctness, fills
 * the title and question labels, and reveals one of the text, image or audio sections according to
 * the media type. For audio, Init starts a download coroutine and raises a veil over the play
 * button. Update then polls the streamed clip each frame and, once it is ready, drops the veil and
 * plays it automatically once. Close destroys the whole popup immediately.
 */
using UnityEngine;
using System.Collections;

public class PopUpAnswerDetail : MonoBehaviour {

	public UISprite starSprite;
    public UILabel  titleLabel;
	public GameObject textQuestionRoot;
	public GameObject imageQuestionRoot;
	public GameObject audioQuestionRoot;
	public UILabel[] questionLabels;

	public UILabel givenAnswerLabel;
	public UILabel correctAnswerLabel;
	public UILabel timeLabel;
	public UISprite timeBar;

	private Color correctColor = new Color(0.56f, 0.93f, 0.08f);
	private Color wrongColor = new Color(1.0f, 0.23f, 0.1f);
	public WebImageDisplay ImageDisplay;

	public GameObject AudioButtonVeil;
	private AudioSource audioSource;
	private AudioClip audioClip;
	private bool isAudioQuestion;

	public void Init(ChallengeQuestion question, string givenAnswer, bool isCorrect, int time, int questionIndex){
		if (isCorrect) {
			starSprite.color = correctColor;
		} else {
			starSprite.color = wrongColor;
		}
        // The title number is one-based, so questionIndex 0 shows as 1.
        titleLabel.text = Localization.instance.Get("PopUpAnswerDetailTitle") + " " + (questionIndex + 1);
		foreach (UILabel questionLabel in questionLabels) {
			questionLabel.text = question.Question;
		}

		NGUITools.SetActive(textQuestionRoot, false);
		NGUITools.SetActive(imageQuestionRoot, false);
		NGUITools.SetActive(audioQuestionRoot, false);
		
		// The media type is matched by prefix, ignoring case. Null or "text..." gives a text
		// question and "image..." an image. Anything else is treated as audio, and for image and
		// audio question.Title holds the media URL.
		if (question.MediaType == null || question.MediaType.ToLower().StartsWith("text")) {
			//text question
			NGUITools.SetActive(textQuestionRoot, true);
		}
		else if (question.MediaType.ToLower().StartsWith("image")) {
			//image question
			NGUITools.SetActive(imageQuestionRoot, true);
			ImageDisplay.imageUrl = question.Title;
			ImageDisplay.Refresh();
		}
		else {
			//audio question
			isAudioQuestion = true;
			NGUITools.SetActive(audioQuestionRoot, true);
			audioSource = Camera.mainCamera.GetComponent<AudioSource>();
			NGUITools.SetActive(AudioButtonVeil, true);
			StartCoroutine(LoadAudio(question.Title));
		}

		givenAnswerLabel.text = givenAnswer.ToUpper();
		// The first option is always shown as the correct answer.
		correctAnswerLabel.text = question.Options[0].ToUpper();
		timeLabel.text = time + "\"";

		// The bar width scales linearly and reaches 710 at 10 seconds; for example, time 4 gives
		// 710 * (4 / 10) = 284. maxTime is a float, so the division is not integer division.
		float maxBarScale = 710;
		float maxTime = 10;
		timeBar.transform.localScale = new Vector3(maxBarScale * (time / maxTime), timeBar.transform.localScale.y, timeBar.transform.localScale.z);
	}

	// Use this for initialization
	void Start () {
	
	}

	void Update() {
		// The veil check makes the automatic play happen only once, while PlayAudio stays
		// available for replays.
		if (isAudioQuestion && AudioButtonVeil.active && audioClip != null && audioClip.isReadyToPlay) {
			NGUITools.SetActive(AudioButtonVeil, false);
			PlayAudio();
		}
	}

	public void Close(){
		DestroyImmediate(gameObject);
	}

	public void PlayAudio(){
		if (!audioSource.isPlaying && audioClip.isReadyToPlay) {
			audioSource.clip = audioClip;
			audioSource.Play();
		}
	}

	private IEnumerator LoadAudio(string audioURL) {
		WWW loader = new WWW(audioURL);
		yield return loader;
		// On failure audioClip stays null, so the veil remains and Update never plays anything.
		if (!string.IsNullOrEmpty(loader.error) || loader.audioClip == null) {
			//show error popup
			Utils.showPopUp(gameObject, "Panel", "loadAudioFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("AssetError"), false);
		}
		else {
			// The clip is requested as a non-3D streaming clip, which is why Update waits for
			// isReadyToPlay before playing.
			audioClip = loader.GetAudioClip(false, true);
		}
	}
}
