/*
 * Shows a popup whose close crosses stay hidden during a countdown of countdownseconds; when it
 * runs out, the countdown label is replaced by the crosses. Closing notifies an optional listener
 * with OwnInterstitialSeen. ShowShop instead records where the shop should return to and then
 * opens it.
 */
using UnityEngine;
using System.Collections;

public class PopUpBecomePremium : MonoBehaviour {
	//set in editor
	public int countdownseconds = 5;
	public UILabel countdownLabel;
	public GameObject[] CloseCrossObjects;

	private float currentSeconds = 0.0f;
	private bool counting = true;

    private GameObject listener;

	private void Start () {
		NGUITools.SetActive(countdownLabel.gameObject, true);
		foreach (GameObject CloseCrossObject in CloseCrossObjects) {
			NGUITools.SetActive(CloseCrossObject, false);
		}
		currentSeconds = countdownseconds;
	}
	
	private void Update () {
		if (counting) {
			currentSeconds -= Time.deltaTime;
			// Adding 1 before truncating makes the label start at the full value: with 5 seconds,
			// 4.3 remaining shows 5 and 0.2 shows 1.
			countdownLabel.text = "" + (int)(currentSeconds + 1);
			if (currentSeconds <= 0.0f) {
				NGUITools.SetActive(countdownLabel.gameObject, false);
				foreach (GameObject CloseCrossObject in CloseCrossObjects) {
					NGUITools.SetActive(CloseCrossObject, true);
				}
				counting = false;
			}
		}
	}

    public void SetListener(GameObject listener) {
        this.listener = listener;
    }

    public void Close()
    {
        if (listener != null)
        {
            listener.SendMessage("OwnInterstitialSeen", SendMessageOptions.DontRequireReceiver);
        }

		DestroyImmediate(gameObject);
	}

	public void ShowShop(){
		// These prefs are written before the delayed load, so they already exist when the shop
		// scene starts.
		PlayerPrefs.SetString("BackToScene", "MenuHome");
		PlayerPrefs.SetInt("SelectedShopTab", 3);
        StartCoroutine("LoadDelayed", "MenuShop");
    }

    private IEnumerator LoadDelayed(string scene)
    {
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel(scene);
    }
}
