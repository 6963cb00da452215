using UnityEngine;

/// <summary>
/// Championship tally driven by a state machine: 0 pause, 1 fill circle, 2 wait for bubble, 3 count
/// down, 4 wait for bubble leave, 5 pop count, 6 done.
/// </summary>
public class PopUpChampionshipEnd : MonoBehaviour {
	public UISprite greenCircle;
	public UILabel wonLabel;
	public UILabel totalLabel;
	public UILabel lostLabel;
	public UILabel powerupCount;
	public UILabel powerupBubble;
	public UITweener[] BubbleEnterAnims;
	public UITweener[] BubbleLeaveAnims;

	private int won;
	private int lost;
	private int tied;

	private int total;
	private int state = 0;
	private float elapsedTime = 0.0f;
	private float endingCircleValue = 0.0f;
	private float sumUpValue = 0.0f;
	private float waitingPause = 1.5f;
	private float circleAnimTime = 0.5f;
	private float countDownSeconds = 1.0f;

	// Use this for initialization
	void Start () {
		// Init must run before Start, because the totals are read here. With no games played the
		// circle stays empty.
		total = lost + won + tied;
		endingCircleValue = total > 0 ? (float)won / (float)total : 0.0f;
		lostLabel.text = "" + lost;
		totalLabel.text = "" + total;
		wonLabel.text = "" + won;
		powerupBubble.text = "+" + won;
		powerupCount.text = "" + User.getPowerups();
	}
	
	// Update is called once per frame
	void Update () {
		switch(state){
			case 0: //play intro
				waitingPause -= Time.deltaTime;
				if (waitingPause <= 0.0f) {
					state++;
				}
				break;
			case 1: //animate circle
				elapsedTime += Time.deltaTime / circleAnimTime;
				if (elapsedTime >= 1.0f) {
					elapsedTime = 1.0f;
				}
				
				float val = 0.0f;
				val = (endingCircleValue * elapsedTime);
				
				if (val >= endingCircleValue) {
					val = endingCircleValue;
					//play anims
					foreach (UITweener tween in BubbleEnterAnims) {
						tween.enabled = true;
					}
					state++;
				}
				
				greenCircle.fillAmount = val;
				break;
			// States 2 and 4 advance only when the tween callbacks below are called; each callback
			// moves one step.
			case 2://wait for fadingAnims callback
				break;
			case 3: //animate amount
				// Counts down from won to 0 over countDownSeconds: with won = 8 it drops about 8
				// per second.
				sumUpValue += Time.deltaTime / countDownSeconds * won;
				int amount = won - (int)sumUpValue;
				if (amount <= 0) {
					sumUpValue = 0;
					powerupBubble.text = "+" + 0;
					//play leave bubble anim
					foreach (UITweener tween in BubbleLeaveAnims) {
						tween.enabled = true;
					}
					// Powerups are added once, in the frame the countdown reaches zero, before
					// state advances.
					User.addPowerups(won);
					state++;
				}
				else {
					powerupBubble.text = "+" + amount;
				}
				break;
			case 4: //wait for leave callback
				break;
			case 5: //animate powerup count
				TweenScale tween3 = powerupCount.GetComponent<TweenScale>();
				// The text changes and the scale tween restarts only when the previous tween has
				// finished.
				if (!tween3.enabled) {
					powerupCount.text = "" + User.getPowerups();
					powerupCount.GetComponent<TweenScale>().enabled = true;
				}
				break;
			case 6: //wait for droping animation
				break;
		}
	}
	
	public void BubbleAppeared() {
		state++;
	}
	
	public void BubbleDisappeared() {
		state++;
	}

	public void PopValueFinished() {
		state++;
	}

	public void Init(int won, int lost, int tied) {
		this.won = won;
		this.lost = lost;
		this.tied = tied;
	}

	public void Close()
    {
		DestroyImmediate(gameObject);
	}
}
