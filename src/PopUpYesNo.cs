/*
 * A dialog that shows an icon, title and message, reports the button pressed to a listener object
 * as "onYes" or "onNo" with the caller's token, then destroys itself. initSingleOption hides the
 * "no" button group for a one-button dialog.
 */
using UnityEngine;

public class PopUpYesNo : MonoBehaviour
{
    public GameObject buttonNoGroup;
    public UISprite iconSprite;
    public UILabel titleLabel;
    public UILabel messageLabel;

    private GameObject listener = null;
    private string token = string.Empty;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    public void init(GameObject listener, string token, string iconSpriteName, string title, string message)
    {
        this.listener = listener;

        iconSprite.spriteName = iconSpriteName;
        // The sprite is resized first because its new scale sets where the title goes.
        iconSprite.MakePixelPerfect();
        
        // The title starts 4 units right of the icon's right edge. For example, an icon at x 10
        // with width 32 puts the title at x 46.
        Vector3 position = new Vector3(iconSprite.transform.localPosition.x + iconSprite.transform.localScale.x + 4,
                                       titleLabel.transform.localPosition.y,
                                       titleLabel.transform.localPosition.z);
        titleLabel.transform.localPosition = position;

        titleLabel.text = title;
        messageLabel.text = message;

        this.token = token;
    }

    public void initSingleOption(GameObject listener, string token, string iconSpriteName, string title, string message)
    {
        init(listener, token, iconSpriteName, title, message);
        buttonNoGroup.SetActiveRecursively(false);
    }

    private void yes()
    {
        // With DontRequireReceiver, a listener lacking "onYes" causes no error. A null listener
        // just closes the dialog.
        if (listener != null) listener.SendMessage("onYes", token, SendMessageOptions.DontRequireReceiver);
        DestroyImmediate(this.gameObject);
    }

    private void no()
    {
        if (listener != null) listener.SendMessage("onNo", token, SendMessageOptions.DontRequireReceiver);
        DestroyImmediate(this.gameObject);
    }
}
