using UnityEngine;

/// <summary>
/// Turns its object about Y, e.g. a list row showing its back side. A tap flips it over
/// (to flipAngle, or back to 0); FlipNow turns it to any angle over a given time.
/// </summary>
public class FlipOnY : MonoBehaviour {

	public float flipAngle = 180f;
	public float flipDuration = 0.2f;

	private bool angleKnown;
	private float currentAngle;
	private bool flipping;
	private float fromAngle, toAngle, duration, elapsed;

	public void FlipNow(float flipTime, float angle) {
		if (!angleKnown) {
			currentAngle = transform.localEulerAngles.y;
			angleKnown = true;
		}
		fromAngle = currentAngle;
		toAngle = angle;
		duration = flipTime;
		elapsed = 0f;
		flipping = true;
		if (duration <= 0f)
			Turn(1f);
	}

	void OnClick() {
		bool atFront = angleKnown ? (toAngle == 0f) : (Mathf.Abs(transform.localEulerAngles.y) < 1f);
		FlipNow(flipDuration, atFront ? flipAngle : 0f);
	}

	void Update() {
		if (!flipping)
			return;
		elapsed += Time.deltaTime;
		Turn(Mathf.Clamp01(elapsed / duration));
	}

	private void Turn(float t) {
		// Rows are not turned about X or Z, so only Y is kept.
		currentAngle = Mathf.Lerp(fromAngle, toAngle, t);
		transform.localRotation = Quaternion.Euler(0f, currentAngle, 0f);
		if (t >= 1f)
			flipping = false;
	}
}
