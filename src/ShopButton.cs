using UnityEngine;

/// <summary>
/// One item in MenuShop (prefabs ShopButtonPowerUps, ShopButtonCoins, ShopButtonThemes,
/// ShopButtonPremium). Tapping it sends its message to the shop with this object, whose name is the
/// item's id.
/// </summary>
public class ShopButton : MonoBehaviour {
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel PriceLabel;
	public UISprite Icon;

	private GameObject listener;
	private string message;

	public void Init(string title, string description, string price, string iconKey, GameObject listener, string message)
	{
		this.listener = listener;
		this.message = message;

		TitleLabel.text = title;
		DescriptionLabel.text = description;
		PriceLabel.text = price;
		// An empty key keeps the prefab's own icon.
		if (!string.IsNullOrEmpty(iconKey))
			Icon.spriteName = iconKey;
	}

	void OnClick()
	{
		listener.SendMessage(message, gameObject);
	}
}
