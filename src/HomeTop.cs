/*
 * Counts a championship timer down every frame and shows what is left on two labels as minutes,
 * hours or days, always rounded up. A value of -1 means no countdown is running. When the timer
 * reaches zero it clears both labels and asks Server to fetch championships again. SetPromotion
 * stores a title, description and url from a dictionary and shows the premium root, and
 * ShowPromotionInfo later passes those values to Utils.
 */
using System;
using UnityEngine;


public class HomeTop : MonoBehaviour
{               
	public UILabel timeUnits;
	public UILabel timeCount;
	public GameObject premiumRoot;
	/// <summary>
	/// -1 marks the timer as idle, and Update only counts down while the value differs from it.
	/// </summary>
	private float remainingSeconds = -1;
	private string promotionName = string.Empty;
	private string promotionDescription = string.Empty;
	private string promotionURL = string.Empty;
	private string promotionBannerURL = string.Empty;
	
	void Start()
	{

    }
	
	void Update() 
    {	
		if(remainingSeconds != -1)
		{
			remainingSeconds -= Time.deltaTime;
			
			if(remainingSeconds <= 0)
			{
				// Setting it back to -1 ensures the end of the championship is handled only once.
				remainingSeconds = -1;
				timeUnits.text = string.Empty;
				timeCount.text = string.Empty;
				ChampionshipEnded();
				return;
			}
			else
			{
				float minutesRemaining = remainingSeconds / 60;
				
				//less than 60 minutes
				if(Math.Ceiling( minutesRemaining ) < 60)
				{
					timeUnits.text = Localization.instance.Get("MenuHomeMinutes");
					// For example, 90 seconds gives 1.5 minutes, Ceiling gives 2, which is under
					// 60, so the label shows Floor(1.5)+1 = 2.
					timeCount.text = string.Empty + (int)(Math.Floor(minutesRemaining) + 1);
				}
				else
				{
					// For example, 150 minutes gives Ceiling(2.5) = 3 hours.
					int hoursRemaining = (int)Math.Ceiling( minutesRemaining / 60 );
					
					//less than 24 hours
					if(hoursRemaining < 24)
					{
						timeUnits.text = Localization.instance.Get("MenuHomeHours");
						timeCount.text = string.Empty + hoursRemaining;
					}
					else
					{
						int days = (int)Math.Ceiling( minutesRemaining / (60*24) );
						timeUnits.text = Localization.instance.Get("MenuHomeDays");
						timeCount.text = string.Empty + days;
					}					
				}
			}
		}
	}
	
	/// <param name="remainingSeconds">Remaining seconds.</param>
	public void SetRemainingSeconds(float remainingSeconds)
	{
		this.remainingSeconds = remainingSeconds;
	}
	
	/// <returns>The remaining seconds.</returns>
	public float GetRemainingSeconds()
	{
		return remainingSeconds;
	}
	
	public void SetPromotion(System.Collections.IDictionary promotionInfo)
	{
		promotionName = (string)promotionInfo["title"];
		promotionDescription = (string)promotionInfo["description"];
		promotionBannerURL = string.Empty;
		promotionURL = (string)promotionInfo["url"];
		
		NGUITools.SetActive(premiumRoot, true);
		
		timeUnits.color = Color.white;
		timeCount.color = Color.white;
	}
	
	public void ShowPromotionInfo()
	{
		Utils.showProChampionshipInfo(promotionName, promotionDescription, promotionBannerURL, promotionURL);
	}
	
	private void ChampionshipEnded()
	{
		Server.GetChampionships();
	}
}
