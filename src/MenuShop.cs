using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuShop : MonoBehaviour
{
    
    private const int COINS0_ID		= 9; 
    private const int COINS1_ID		= 10;
    private const int COINS2_ID		= 11;
    private const int PREMIUM0_ID	= 13; //"I weekend" 
    private const int PREMIUM1_ID	= 14; //"Settimanale"
    private const int PREMIUM2_ID	= 15; //"Mensile"
    private const int PREMIUM3_ID	= 16; //"Lifetime"
    
    public GameObject[] tabs;
    public UIGrid entriesRoot;
    public UIDraggablePanel scrollPanel;
    public GameObject premiumPanel;
    
    public UILabel powerupsCount;
    public UILabel coinsCount;
    
    private int selectedTab;
    private Color32 normalColor, hoverColor;
    private Color32 textNormalColor, textHoverColor;
    
    private IDictionary shopInventory;
    
    private string previousScene = string.Empty;
	
	private string[] productNames = {"coins0", "coins1", "coins2", "premium0", "premium1", "premium2", "premium3"};
	
	private IDictionary lastPurchaseInfo;
	private int lastPurchaseProductID = 0;
	private bool askedForFlurryCoins = false;

    void Start()
    {		
		if(GoogleAnalytics.instance){
			GoogleAnalytics.instance.LogScreen("Shop");
		}
		
		//passo di ritorno: gestito da quale scena ci siamo arrivati
        previousScene = PlayerPrefs.GetString("BackToScene", "MenuHome");
        PlayerPrefs.DeleteKey("BackToScene");
		
        ShowPremiumTab(false);
        RefreshInventory();
		
		Dictionary<string, string> cookies = new Dictionary<string, string>();
		cookies.Add("user_id", User.getID());
		FlurryPlugin.setUserCookies(cookies);
        
        //snapshot the inspector tab settings
        UISprite sprite = tabs[0].transform.Find("bg").GetComponent<UISprite>();
        normalColor = sprite.color;
        
        UILabel label = tabs[0].transform.Find("Label").GetComponent<UILabel>();
        textNormalColor = label.color;
        
        
        UIButtonColor[] colors = sprite.GetComponents<UIButtonColor>();
        // The tab bg holds two UIButtonColor components, one tinting the sprite and one tinting
        // the label, and their order is not fixed. Which one targets the sprite decides which
        // hover colour goes to the background and which to the text.
        if (colors[0].tweenTarget == sprite.gameObject) {
            hoverColor = colors[0].hover;
            textHoverColor = colors[1].hover;
        } else {
            hoverColor = colors[1].hover;
            textHoverColor = colors[0].hover;
        }
		
        Utils.setLoading(true);
        RefreshTabs();
        Server.GetShopItems();
    }
    
    public void RefreshInventory()
    {
        powerupsCount.text = "" + User.getPowerups();
        coinsCount.text = "" + User.getCredit();
    }
    
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }
    
    /// <summary>
    /// Selezione tab0
    /// </summary>
    public void Tab0Clicked()
    {   
        Utils.setLoading(true);
        selectedTab = 0;
        RefreshTabs();
        ClearEntries();
        ShowItems("powerups");
    }
    
    /// <summary>
    /// Selezione tab 1
    /// </summary>
    public void Tab1Clicked()
    {   
        Utils.setLoading(true);
        selectedTab = 1;
        RefreshTabs();
        ClearEntries();
        ShowItems("coins");   
    }
    
    /// <summary>
    /// Selezione tab 2
    /// </summary>
    public void Tab2Clicked()
    {   
        Utils.setLoading(true);
        selectedTab = 2;
        RefreshTabs();
        ClearEntries();
        ShowItems("themes");     
    }
    
    /// <summary>
    /// Selezione tab 3
    /// </summary>
    public void Tab3Clicked()
    {   
        // A premium user never sees the plans. Confirming the popup redraws the previous tab, or
        // the power-ups when the shop was opened on the plans.
        if(User.isPremium()){
            if(selectedTab == 3) selectedTab = 0;
            ClearEntries();
            Utils.showPopUp(this.gameObject, "Panel", "alreadyPremium", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("MenuShopAlreadyPremium"), false);
            return;
        }
                
        Utils.setLoading(true);
        selectedTab = 3;
        RefreshTabs();
        ClearEntries();
        ShowItems("premium");
    }
    
    private void ShowPremiumTab(bool show)
    {
        NGUITools.SetActive(premiumPanel, show);
        if(show){
            // The entries grid moves down to leave room for the premium panel when it is shown,
            // and back up when it is hidden.
            entriesRoot.transform.localPosition = new Vector3(0, -218, -50);
        } else {
            entriesRoot.transform.localPosition = new Vector3(0, 158, -50);
        }
        scrollPanel.ResetPosition();
    }
    
    private void RefreshTabs()
    {
        //just loops through the children and applies the right colors based on "selected" var
        for (int i = 0; i < tabs.Length; i++) 
        {
            UISprite tab = tabs[i].transform.Find("bg").GetComponent<UISprite>();
            UISprite tabShadow = tabs[i].transform.Find("bgShadow").GetComponent<UISprite>();
            UILabel tabLabel = tabs[i].transform.Find("Label").GetComponent<UILabel>();
            
            UIButtonColor[] colors = tab.GetComponents<UIButtonColor>();
            // The selected tab drops its hover tint and collider so it cannot be clicked again.
            // The colours are set here by hand because the disabled UIButtonColor components no
            // longer update them.
            if (i == selectedTab) 
            {				
                
                foreach (UIButtonColor color in colors) { color.enabled = false; }
                //they are automatically updated later on as we keep track of the states in this state machine
                tab.collider.enabled = false;
                tab.color = hoverColor;
                tabLabel.color = textHoverColor;
                tabShadow.alpha = 0.0f;
				
            } else  {
                foreach (UIButtonColor color in colors) { color.enabled = true; }
                tab.collider.enabled = true;
                tab.color = normalColor;
                tabLabel.color = textNormalColor;
                tabShadow.alpha = 1.0f;
            }
        }
    }
    
    
    private void ShowItems(string category)
    {
        // shopInventory is null until the catalogue arrives, so a tab change before then would
        // throw. A missing category or an empty list only hides the loading mask.
        IList items = (IList) shopInventory[category];
        
        if(items != null && items.Count > 0)
        {
            //defaults
            entriesRoot.cellWidth = 384;
            entriesRoot.maxPerLine = 2;
            string shopButtonPrefab = string.Empty;
            string iconKey = string.Empty;
            string buttonMessage = string.Empty;
            bool showPremiumCategory = false;
            
            //add item rows
            if(category.Equals("powerups"))
            {
                shopButtonPrefab = "ShopButtonPowerUps";
                buttonMessage = "BuyPowerUps";
            }
            else if(category.Equals("coins"))
            {
                shopButtonPrefab = "ShopButtonCoins";
                buttonMessage = "BuyCoins";
            }
            else if(category.Equals("themes"))
            {
                shopButtonPrefab = "ShopButtonThemes";
                iconKey = "ico_themes";
                buttonMessage = "BuyThemes";
            }
            else if(category.Equals("premium"))
            {
                entriesRoot.cellWidth = 768;
                entriesRoot.maxPerLine = 1;
                shopButtonPrefab = "ShopButtonPremium";
                buttonMessage = "BuyPremium";
                showPremiumCategory = true;
            }
            else
            {
                Utils.setLoading(false);
                return;
            }                        
            
            ShowPremiumTab(showPremiumCategory);
            
            //creazione delle icone
            for(int i = 0; i < items.Count; i++)
            {
                //hack legato al fatto che l'icona cambia in base all'item
                if(category.Equals("coins"))
                {
                    // Coin icons are numbered from 1 by list position, so item 0 gets
                    // shop_coins_1. The fourth coin entry (i == 3) does not go through billing but
                    // plays a video ad in exchange for coins.
                    iconKey = "shop_coins_"+(i+1);
                    buttonMessage = "BuyCoins";
                    
                    //se è l'item numero 4 allora la chiamata al purchase part	
                    if(i == 3){
                        buttonMessage = "BuyFlurryCoins";
                    }
                }
                
                IDictionary itemDictionary = (IDictionary)items[i];
                GameObject buttonObj = NGUITools.AddChild(entriesRoot.gameObject, (GameObject)Resources.Load(shopButtonPrefab));
                // The server id is stored as the button name. The Buy* handlers read it back from
                // source.name, and BuyCoins and BuyPremium parse it as an int.
                buttonObj.name = ""+itemDictionary["id"];
                
                ShopButton shopButton = buttonObj.GetComponent<ShopButton>();
                shopButton.Init((string)itemDictionary["title"], (string)itemDictionary["description"], (string)itemDictionary["price"], iconKey, gameObject, buttonMessage);
            }
            
            entriesRoot.repositionNow = true;
            scrollPanel.ResetPosition();
        }
        
        //come annunciato, tolgo la maschera di loading
        Utils.setLoading(false);
    }
    
    
    
    private void ClearEntries()
    {
        Transform entriesContent = entriesRoot.gameObject.transform;
        // Destroying children while enumerating the transform can skip some of them, so the outer
        // loop repeats until none are left. DestroyImmediate is used so the grid is empty before
        // new rows are added in the same frame.
        while(entriesContent.GetChildCount() > 0){
            foreach (Transform child in entriesContent)
            {
                DestroyImmediate(child.gameObject);
            }
        }
    }
    
	
	private void OnEnable()
	{
		//aggiungo il listener per le notifiche dal plugin nativo
		FlurryPlugin.addListener(this.gameObject);
		
		// Any ad already showing is removed when the screen opens, and again when it closes.
		FlurryPlugin.removeAd();
		
		Server.getShopItemsSuccess	+= GetShopItemsSuccess;
		Server.getShopItemsFailed 	+= GetShopItemsFailed;
		
		Server.purchaseSuccess 		+= PurchaseSuccess;
		Server.purchaseFailed 		+= PurchaseFailed;
		
		// Every subscription here is removed in OnDisable; any new one must be added to both
		// methods so the static events do not call a destroyed screen.
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GooglePurchaseCompleted;
	}
	
	
	private void OnDisable()
	{
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();
		
		Server.getShopItemsSuccess	-= GetShopItemsSuccess;
		Server.getShopItemsFailed 	-= GetShopItemsFailed;
		
		Server.purchaseSuccess 		-= PurchaseSuccess;
		Server.purchaseFailed 		-= PurchaseFailed;
		
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GooglePurchaseCompleted;
	}
	
	/// <summary>
	/// Callback per il successo nel richiedere i dati dello shop.
	/// </summary>
	/// <param name='result'>Result.</param>
	private void GetShopItemsSuccess(string result)
	{
		shopInventory = (IDictionary) MiniJSON.Json.Deserialize(result);
		// Prices shown for coin and premium items come from the store, not the server. The names
		// are passed as both argument lists, so each entry in productNames must match a store
		// product ID exactly, ignoring case.
		IAP.requestProductData(productNames, productNames, delegate (List<IAPProduct> productList){
			
			//creo la lista da controllare appiattendo le due categorie su cui possiamo fare acquisti
			List<IDictionary> itemsList = new List<IDictionary>();
			
			//processo le monete
			IList coinsList = (IList) shopInventory["coins"];
			foreach (IDictionary item in coinsList)
            {
				itemsList.Add(item);
			}
			
			//adesso esamino i potenziamenti
			IList premiumList = (IList) shopInventory["premium"];
			foreach (IDictionary item in premiumList)
            {
				itemsList.Add(item);
			}
			
			
			if(itemsList != null && itemsList.Count > 0 && productList != null)
			{
				//ora devo rimodellare, rispetto allo shop locale, il contenuto di questo array aggiornando i prezzi pescandoli
				//dai risultati della chiamata di richiesta informazioni prodotto
				foreach(IAPProduct product in productList){
					
					if(product == null){
						continue;
					}
					
					string productID = product.productId;
					string productPrice = product.formattedPrice;
					
					//inizio iterazione su item
					foreach (IDictionary itemDictionary in itemsList){
						
						//mi segno di che prodotto locale si tratta
						string productKey = string.Empty;
						
						switch(System.Convert.ToInt32(itemDictionary["id"]))
						{
						case COINS0_ID:
							productKey = productNames[0];
							break;
						case COINS1_ID:
							productKey = productNames[1];
							break;
						case COINS2_ID:
							productKey = productNames[2];
							break;
						case PREMIUM0_ID:
							productKey = productNames[3];
							break;
						case PREMIUM1_ID:
							productKey = productNames[4];
							break;
						case PREMIUM2_ID:
							productKey = productNames[5];
							break;
						case PREMIUM3_ID:
							productKey = productNames[6];
							break;
						}


						
						//se i prodotti coincidono, allora cambio il prezzo dentro il dictionary
						if(productKey.ToLower().Equals(productID.ToLower())){
							itemDictionary["price"] = productPrice;
							break;
						}
						
					}//fine iterazione su item
				}
			}
			
			//disattivo il caricamento
			Utils.setLoading(false);
			
			//comunico in ritorno quale tab voglio selezionare nello shop
			selectedTab = PlayerPrefs.GetInt("SelectedShopTab", 0);
			PlayerPrefs.DeleteKey("SelectedShopTab");
			RefreshSelectedTab();
			
			
			// We trigger here the first notification request
			GCMManager.Instance.ShowNextNotification();
		});	
	}
	
	
	
	/// <summary>
    /// Callback per il fallimento del recupero elementi dello shop: mostro il popup.
	/// </summary>
	/// <param name='errors'>Flag di errore.</param>
    private void GetShopItemsFailed(string errors)
    {
        Utils.setLoading(false);
		Utils.showPopUp(this.gameObject, "Panel", "getShopItemsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
    }
	
	/// <summary>
	/// Callback dai pulsanti "Siì" nei vari popup del menu.
	/// </summary>
	/// <param name='token'>Token.</param>
	public void onYes(string token)
	{
		// The catalogue failure popup leaves the shop; the other tokens only redraw the current
		// tab.
		if (token.Equals("getShopItemsFailed")) 
		{
			Back();
		} else if(token.Equals("alreadyPremium")) 
		{
			RefreshSelectedTab();
		} else if(token.Equals("noFlurryAds")) 
		{
			RefreshSelectedTab();
		} else if(token.Equals("soon")) 
		{
			RefreshSelectedTab();
		}
	}
    
	/// <summary>
	/// Vado di scena con un delay.
	/// </summary>
    public void Back()
    {
        // Entries are cleared and loading is shown while the short delay before the scene change
        // runs.
        ClearEntries();
        Utils.setLoading(true);
        StartCoroutine("LoadDelayed", previousScene);
    }
    
    private IEnumerator LoadDelayed(string scene)
    {
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel(scene);
    }
    
    #region PowerUp Section
    
    /// <summary>
    /// Chiamata in ingresso dalla UI.
	/// </summary>
	/// <param name='source'>Controller della UI.</param>
    public void BuyPowerUps(GameObject source)
    {   
        Utils.setLoading(true);
        Server.PurchaseItem(source.name, null);
        ClearEntries();
    }
    
    #endregion
    
    
    #region Themes Section
    
    /// <summary>
    /// Chiamata in ingresso dalla UI.
	/// </summary>
	/// <param name='source'>Controller della UI.</param>
    public void BuyThemes(GameObject source)
    {   
        Utils.setLoading(true);
        Server.PurchaseItem(source.name, null);
        ClearEntries();
    }
    
    #endregion
    
    
    #region IAP Section
    
    
    /// <summary>
    /// Callback in caso di purchase andata a buon fine.
	/// </summary>
	/// <param name='result'>Un dizionario con eventuali dati.</param>
    public void PurchaseSuccess(string result)
    {   
		//passo 1: gestione unica di qualsiasi tipo di item - custom - server dependent

		//decoded JSON è un hashmap di chiavi user e shopitem
		IDictionary decodedJSON = (IDictionary) MiniJSON.Json.Deserialize(result);
		
		IDictionary userDictionary = (IDictionary) decodedJSON["user"];
		// The server response is the source of truth for credit and powerups, for every category
		// of item.
		User.setCredit(System.Convert.ToInt32(userDictionary["credit"]));
		User.setPowerups(System.Convert.ToInt32(userDictionary["powerups"]));
		
		//aggiorno le UI legate ai valori utente
		RefreshInventory();
		
		
		//passo due: gestione dei vari tipi custom
		
		IDictionary shopItems 		= (IDictionary) decodedJSON["shopitem"];
		string category				= (string) shopItems["category"];
		
		if(category != null)
		{
			if(category.ToLower().Equals("premium"))
			{
				User.setPremium(true);
				// After becoming premium the plans tab is no longer reachable, so the view returns
				// to power-ups.
				selectedTab = 0;
			}
			else if(category.ToLower().Equals("themes"))
			{ 
				// The theme's value field is passed as the first argument of AddOwnedTheme,
				// together with its title.
				int secondArgument 		= System.Convert.ToInt32(shopItems["value"]);
				string title		 	= (string) shopItems["title"];
				
				User.AddOwnedTheme(secondArgument, title);
			}
		}
		
		RefreshSelectedTab();
	}
	
	public void PurchaseFailed(string errors)
	{
		Utils.showPopUp(this.gameObject, "Panel", "purchaseFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
		RefreshSelectedTab();
	}
    
    #endregion
    
    #region COINS flurry video fall
	
	public void BuyFlurryCoins()
	{
		ClearEntries();
	    Utils.setLoading(true);
		askedForFlurryCoins = true;
		FlurryPlugin.getAd("Catalog");
	}
	
	
	//callback quando l'ad viene chiuso dall'utente
	public void flurry_adClosed()
	{
		askedForFlurryCoins = false;
		RefreshSelectedTab();
	}
	
	//qualcosa non va durante la richiesta di Flurry ad, oppure non ci sono ad disponibili
	public void flurry_adFailed()
	{
		// Ad failures that come without a coin request from this screen only redraw the current
		// tab; no popup is shown for them.
		if(askedForFlurryCoins){
			Utils.setLoading(false);
			askedForFlurryCoins = false;
			Utils.showPopUp(this.gameObject, "Panel", "noFlurryAds", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("MenuShopNoFlurryAds"), false);
		} else {
			RefreshSelectedTab();
		}
	}
	
	//callback quando l'ad viene completato
	public void flurry_adVideoCompleted()
	{
		askedForFlurryCoins = false;
		RefreshSelectedTab();
	}
	
	/// <summary>
	/// Hides the loading mask and then redraws the current tab. Any value outside 0 to 3 leaves the
	/// entry list as it is.
	/// </summary>
	public void RefreshSelectedTab()
	{
		Utils.setLoading(false);
		
	    switch(selectedTab)
		{
			case 0:
				Tab0Clicked();
				break;
			case 1:
				Tab1Clicked();
				break;
			case 2:
				Tab2Clicked();
				break;
			case 3:
				Tab3Clicked();
				break;
		}
	}
	
	#endregion
    
    #region IAP
    
    /// <summary>
	/// Esegue una ricerca di un determinato prodotto e, se trovato, richiede l'acquisto per esso.
	/// </summary>
	/// <param name='source'>Controller della UI.</param>
    private void BuyPremium(GameObject source)
    {        
        Utils.setLoading(true);
        // Kept in a field because the billing callback only returns success, and the server needs
        // the shop item id.
        lastPurchaseProductID = System.Convert.ToInt32(source.name);
		
		string productKey = string.Empty;
		
		switch(lastPurchaseProductID)
		{
		case PREMIUM0_ID:
			productKey = productNames[3];
			break;
		case PREMIUM1_ID:
			productKey = productNames[4];
			break;
		case PREMIUM2_ID:
			productKey = productNames[5];
			break;
		case PREMIUM3_ID:
			productKey = productNames[6];
			break;
		}
		
		PurchaseProduct(productKey);
        ClearEntries();
    }
    
	/// <summary>
	/// Esegue una ricerca di un determinato prodotto e, se trovato, richiede l'acquisto per esso.
	/// </summary>
	/// <param name='source'>Controller della UI.</param>
    private void BuyCoins(GameObject source)
    {
        Utils.setLoading(true);
        //globale - mi serve in GooglePurchaseCompleted
        lastPurchaseProductID = System.Convert.ToInt32(source.name);
		
		string productKey = string.Empty;
		
		switch(lastPurchaseProductID)
		{
		case COINS0_ID:
			productKey = productNames[0];
			break;
		case COINS1_ID:
			productKey = productNames[1];
			break;
		case COINS2_ID:
			productKey = productNames[2];
			break;
		}
		
		PurchaseProduct(productKey);
        ClearEntries();
    }
	
	/// <summary>
	/// Purchase di un prodotto dato un Product ID locale.
	/// </summary>
	/// <param name='productName'>Nome prodotto.</param>
	private void PurchaseProduct(string productName)
    {
        // lastPurchaseInfo is filled by GooglePurchaseCompleted, which must fire before this
        // callback so the server receives the purchase data. Both fields are reset after every
        // outcome, so a second purchase started before this callback returns would overwrite the
        // ID of the first.
        IAP.purchaseConsumableProduct(productName, delegate (bool didSucceed){
			
            Debug.Log("purchasing product " + productName + " result: " + didSucceed);
            if (didSucceed)
            {
                Server.PurchaseItem(""+lastPurchaseProductID, lastPurchaseInfo);
            }
            else
            {
				RefreshSelectedTab();
            }
            
            lastPurchaseProductID = 0;
            lastPurchaseInfo = null;
        });
    }
    
	
	/// <summary>
	/// Only stores the decoded purchase data; PurchaseProduct forwards it to the server and then
	/// clears it. The receipt argument is not kept.
	/// </summary>
	private void GooglePurchaseCompleted(string purchaseInfo, string receipt)
	{
	    lastPurchaseInfo = (IDictionary) MiniJSON.Json.Deserialize(purchaseInfo);
	}
    
    #endregion
	
	
}
