/*
 * Fills one ranking row. The current user's row gets a fixed background and white text, and other
 * rows are coloured by their position among their siblings.
 */
using UnityEngine;

public class RankingEntry : MonoBehaviour
{
    public UILabel Position;
    public AvatarIcon Icon;
    public UILabel Name;
    public UILabel Score;
    public UISprite Background;

    /// <summary>
    /// Set by Init for the user's own row, so colorizeMe won't replace that background.
    /// </summary>
    bool   colorized = false;
    Color  myselfBGColor = new Color(133.0f / 255.0f, 204.0f / 255.0f, 33.0f / 255.0f, 1);

    public void Init(string id, int position, int colorSetIndex, int mark, string name, int score) {
        
        // verify
        if (id == User.getID())
        {
            Background.color = myselfBGColor;

            Name.color = Color.white;
            Position.color = Color.white;

            Color scoreColor = Score.color;
            // Only RGB is set to white, so the score keeps its alpha.
            scoreColor.r = 1; scoreColor.g = 1; scoreColor.b = 1;
            Score.color = scoreColor;

            colorized = true;
        }
        
        Position.text = "" + position;

        AvatarColorSet colorSet = Utils.getAvatarColorSet(colorSetIndex);
        Icon.primaryColor = colorSet.primaryColor;
        Icon.secondaryColor = colorSet.secondaryColor;

        Icon.markIndex = mark;
        Icon.RefreshNow();

        Name.text = name;
        Score.text = "" + score;

    }

    void Start ()
    {
    }
    void Update ()
    {
        colorizeMe();
    }

    /// <summary>
    /// Runs every frame until it succeeds, since the parent may not be set yet. It finds this row's
    /// child index, for example 2, and takes Utils.GetColorForIndex(2) for the background.
    /// </summary>
    void colorizeMe()
    {
        if(!colorized)
        {
            if (transform.parent != null)
            {
                for(int i = 0; i < transform.parent.GetChildCount(); i++)
                {
                    if (transform.parent.GetChild(i) == this.transform)
                    {
                        Background.color = Utils.GetColorForIndex(i);
                        colorized = true;
                        break;
                    }
                }
            }
        }
    }
}
