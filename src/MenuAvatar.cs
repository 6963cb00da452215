/*
 * Lets the player pick an avatar mark and colour set, saving each pick through User and redrawing
 * the avatar straight away. The mark and colour button groups each slide between two x positions,
 * with the pressed button's icon flipped to match. Submitting either loads the next scene directly
 * or uploads the profile first. In the upload case, the scene change or an error popup waits for
 * the Server events that OnEnable subscribes to.
 */
using UnityEngine;

public class MenuAvatar : MonoBehaviour 
{
    public Avatar avatar;
    public Transform marksGroup;
    public Transform colorsGroup;
    public float page1X = 0;
    public float page2X = 0;

    /// <summary>
    /// A negative stored index means none was chosen, so one of 0-7 is picked at random and saved
    /// as well.
    /// </summary>
    void Awake()
    {
        int markIndex = User.getAvatarMark();
        if (markIndex < 0)
        {
            markIndex = NGUITools.RandomRange(0,7);
        }

        int colorIndex = User.getAvatarColorSet();
        if (colorIndex < 0)
        {
            colorIndex = NGUITools.RandomRange(0,7);
        }

        setMark(markIndex);
        setColorSet(colorIndex);

        avatar.RefreshNow();
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    private void setMark(int index)
    {
        // Both the on-screen avatar and the stored value are updated, so a random pick made in
        // Awake is saved too.
        avatar.markIndex = index;
        User.setAvatarMark(index);
    }

    private void setColorSet(int index)
    {
        // The index is stored after the colours are applied, so the menu shows and keeps the same
        // set.
        AvatarColorSet colorSet = Utils.getAvatarColorSet(index);
        avatar.primaryColor = colorSet.primaryColor;
        avatar.secondaryColor = colorSet.secondaryColor;
        User.setAvatarColorSet(index);
    }

    public void changeMark(GameObject source)
    {
	   UISprite markSprite = source.transform.Find("icon").GetComponent<UISprite>();
       string name = markSprite.spriteName;
       // Only the last character of the sprite name is read as the mark. A name ending in "5"
       // gives mark 5, and a name that doesn't end in a digit makes Convert.ToInt32 throw
       // FormatException.
       int markIdIndex = name.Length - 1;
       int markIndex = System.Convert.ToInt32(name.Substring(markIdIndex));
       setMark(markIndex);
       avatar.RefreshNow();
    }

    public void changeColor(GameObject source)
    {
        MenuAvatarColorButton colorButton = source.GetComponent<MenuAvatarColorButton>();

        setColorSet(colorButton.colorSetIndex);

        avatar.RefreshNow();
    }

    public void toggleColorPage(GameObject button)
    {
        if(colorsGroup != null) changePage(button, colorsGroup);
    }

    public void toggleMarkPage(GameObject button)
    {
        if(marksGroup != null) changePage(button, marksGroup);
    }

    private void changePage(GameObject button, Transform group)
    {
        float destX = page1X;
        float rotation = 0;

        // The group's x is compared exactly with page1X. While a slide is running, x matches
        // neither page, so the next press sends the group back to page1X with rotation 0.
        if (group.localPosition.x == page1X)
        {
            destX = page2X;
            rotation = 180;
        }

        Transform icon = button.transform.FindChild("icon");
        Transform iconBG = button.transform.FindChild("iconBG");

        Quaternion rotate = icon.localRotation;
        Vector3 euler = rotate.eulerAngles;
        euler.y = rotation;
        // The icon and its background both tween to the same rotation, so they turn together and
        // stay aligned.
        rotate.eulerAngles = euler;

        TweenRotation rotateTween = TweenRotation.Begin(icon.gameObject, 0.5f, rotate);
        rotateTween.method = UITweener.Method.EaseOut;

        TweenRotation rotateTweenBG = TweenRotation.Begin(iconBG.gameObject, 0.5f, rotate);
        rotateTweenBG.method = UITweener.Method.EaseOut;

        TweenPosition slide = TweenPosition.Begin(group.gameObject,
                            0.5f,
                            new Vector3(destX, group.localPosition.y, group.localPosition.z));
        slide.method = UITweener.Method.EaseOut;
    }

    public void onSubmit()
    {
        string nextScene = PlayerPrefs.GetString("AvatarNextScene");
        // A stored "MenuLevel" target, trimmed of spaces, skips the server. Any other value shows
        // the loading indicator, and the next step depends on onPutSuccess or onPutFailed.
        if (nextScene.Trim() == "MenuLevel")
        {
            PlayerPrefs.DeleteKey("AvatarNextScene");
            Application.LoadLevel(nextScene);
        }
        else
        {
            Utils.setLoading(true);
            Server.PutProfile();
        }
    }

    void OnEnable()
    {
        // The handlers are paired with OnDisable, so a disabled menu doesn't react to profile
        // uploads.
        Server.putProfileSuccessEvent += onPutSuccess;
        Server.putProfileFailedEvent += onPutFailed;
    }
    
    void OnDisable()
    {
        Server.putProfileSuccessEvent -= onPutSuccess;
        Server.putProfileFailedEvent -= onPutFailed;
    }

    public void onPutSuccess(string result)
    {
        string nextScene = PlayerPrefs.GetString("AvatarNextScene");
        // The key is cleared after reading, so a later avatar visit doesn't reuse this target.
        PlayerPrefs.DeleteKey("AvatarNextScene");
        Application.LoadLevel(nextScene);
    }
    
    public void onPutFailed(string errors)
    {
        // The loading indicator is hidden before the warning popup, and the player stays on this
        // menu and can submit again.
        Utils.setLoading(false);
        Utils.showPopUp(gameObject, "Panel", "putFailed", "ico_warning",
                        Localization.instance.Get("PopUpTitleWarning"),
                        errors, false);
    }

}
