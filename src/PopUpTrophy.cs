using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Popup that shares a trophy on Twitter or Facebook; every post result, success or failure, closes
/// it so the interface is unblocked.
/// </summary>
public class PopUpTrophy : MonoBehaviour
{
    public UILabel trophyLabel;

    private string trophyname = string.Empty;

    /// <summary>
    /// Must be called before either publish method, because both append the stored name to their
    /// text.
    /// </summary>
    public void Init(string trophyname)
    {
        this.trophyname = trophyname;
        trophyLabel.text = Localization.instance.Get("PopUpTrophySubtitle") + trophyname;
    }

    // PUBLISH TWITTER
    public void PublishTwitter()
    {
        // verifica se tem login, ou pede pra fazer login. Ja posta direto para ir mais rapido
        if (TwitterCombo.isLoggedIn())
        {
            // Posts straight away when already logged in; TWPostSuccess or TWPostFailed then
            // closes the popup.
            TwitterCombo.postStatusUpdate(Localization.instance.Get("PopUpTrophyPublishTitle") + " " +
                                 Localization.instance.Get("PopUpTrophyPublishDescription") + " " +
                                 trophyname); 
        }
        else
        {
            // No post happens here; TWLoginSuccess retries the same status once login succeeds.
            TwitterCombo.showLoginDialog();
        }
    }

    // PUBLISH FACEBOOK
    public void PublishFacebook()
    {
        // um stream publish normal
        var shareOptions = new Dictionary<string,string>()
        {
            { "picture", Localization.instance.Get("PopUpTrophyPublishPicture") },
            { "name", Localization.instance.Get("PopUpTrophyPublishTitle") },
            { "caption", Localization.instance.Get("PopUpTrophyPublishCaption") },
            { "description", Localization.instance.Get("PopUpTrophyPublishDescription") + " " + trophyname }
        };
        // The outcome arrives through FBPostSuccess or FBPostFailed, which are subscribed in
        // OnEnable.
        FacebookCombo.showDialog("stream.publish", shareOptions);
    }

    // Twitter callback login success
    void TWLoginSuccess(string result)
    {
        // depois do login, tenta postar de novo
        TwitterCombo.postStatusUpdate(Localization.instance.Get("PopUpTrophyPublishTitle") + " " +
                                      Localization.instance.Get("PopUpTrophyPublishDescription") + " " +
                                      trophyname);
    }

    // Twitter callback login failed
    void TWLoginFailed(string error)
    {
        // nao posta, nao adianta
    }

    // Twitter callback post success
    void TWPostSuccess(object result)
    {
        // desbloquear interface de usuario
        Close();
    }

    // Twitter callback post failed
    void TWPostFailed(string error)
    {
        // desistir!!! so desbloquear a interface
        Close();
    }

    // Callback for the Facebook
    void FBPostSuccess(string result)
    {
        // An empty result leaves the popup open; only a non-empty one closes it.
        if (result != string.Empty) Close();
    }

    // Callback for the Facebook
    void FBPostFailed(P31Error error)
    {
        // desbloquear a interface
        Close();
    }

    public void Close()
    {
        // Shows the next queued notification before the popup goes away.
        GCMManager.Instance.ShowNextNotification();
        DestroyImmediate(gameObject);
    }


    /// <summary>
    /// Manager events are static, so handlers are added while enabled and removed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        // Facebook
        FacebookManager.dialogCompletedWithUrlEvent += FBPostSuccess;
        FacebookManager.dialogFailedEvent += FBPostFailed;

        // Twitter
        TwitterManager.loginSucceededEvent += TWLoginSuccess;
        TwitterManager.loginFailedEvent += TWLoginFailed;
        TwitterManager.requestDidFinishEvent += TWPostSuccess;
        TwitterManager.requestDidFailEvent += TWPostFailed;
    }


    /// <summary>
    /// Destroying the object disables it first, so this runs on Close and drops every subscription
    /// made in OnEnable.
    /// </summary>
    void OnDisable()
    {
        // Remove all event handlers that were setup in OnEnable
        FacebookManager.dialogCompletedWithUrlEvent -= FBPostSuccess;
        FacebookManager.dialogFailedEvent -= FBPostFailed;

        // Twitter
        // login
        TwitterManager.loginSucceededEvent -= TWLoginSuccess;
        TwitterManager.loginFailedEvent -= TWLoginFailed;

        // post
        TwitterManager.requestDidFinishEvent -= TWPostSuccess;
        TwitterManager.requestDidFailEvent -= TWPostFailed;

    }


    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

}
