using UnityEngine;

/// <summary>
/// Question timer of the challenge rounds. It counts the seconds a question has run while resumed,
/// fills its bar with the share of fullTime that has run, and keeps counting past it (the score
/// just keeps falling). fullTime is where the round's score reaches 0: 1000/70 s for multiple
/// choice, 1000/35 s for writing (set in that scene).
/// </summary>
public class TimeBar : MonoBehaviour {

	public UISprite bar;
	public float fullTime = 1000f / 70f;
	// Speed after the time joker, for the rest of the question.
	public float slowDownFactor = 0.5f;

	private float currentTime;
	private bool running;
	private float speed = 1f;

	private GameObject portionListener;
	private float portion;
	private int portionsLaunched;

	void Start() {
		UpdateBar();
	}

	void Update() {
		if (!running)
			return;

		currentTime += Time.deltaTime * speed;

		// One timePortionEventLaunched for every portion of the full time that has run,
		// e.g. with 0.5 at half time and at full time.
		if (portionListener != null && portion > 0f) {
			int reached = (int)(Mathf.Min(currentTime, fullTime) / (portion * fullTime) + 0.0001f);
			while (portionsLaunched < reached) {
				portionsLaunched++;
				portionListener.SendMessage("timePortionEventLaunched", SendMessageOptions.DontRequireReceiver);
			}
		}

		UpdateBar();
	}

	/// <summary>Stops the timer at zero, at normal speed.</summary>
	public void Reset() {
		running = false;
		currentTime = 0f;
		speed = 1f;
		portionsLaunched = 0;
		UpdateBar();
	}

	public void resume() {
		running = true;
	}

	public void pause() {
		running = false;
	}

	/// <summary>Seconds the timer has run for this question.</summary>
	public float getCurrentTime() {
		return currentTime;
	}

	/// <summary>The time joker: the timer runs slower until the next Reset.</summary>
	public void slowDown() {
		speed = slowDownFactor;
	}

	/// <summary>
	/// listener gets timePortionEventLaunched each time another share (0..1) of the full time has run.
	/// </summary>
	public void setOnTimePortionListener(GameObject listener, float timePortion) {
		portionListener = listener;
		portion = timePortion;
	}

	private void UpdateBar() {
		if (bar != null && fullTime > 0f)
			bar.fillAmount = Mathf.Clamp01(currentTime / fullTime);
	}
}
