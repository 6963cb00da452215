using UnityEngine;

/// <summary>
/// Match sprite to attached UI label text region
/// </summary>
public class MatchSpriteToLabelSize : MonoBehaviour
{

    public UILabel Label;
    public UISprite Sprite;
    public float paddingX = 0;
    public float paddingY = 0;

    private Vector3 lastLabelSize;

    void Start()
    {
        lastLabelSize = new Vector3(0, 0, 0);
    }

    void Update()
    {
        RefreshNow();
    }

    public void RefreshNow()
    {
        Transform spriteTransform = Sprite.transform;
        Transform labelTransform = Label.transform;
        Vector3 labelSize = labelTransform.localScale;
        Vector3 newSpriteSize = Label.relativeSize;

        //expensive check skip
        if (lastLabelSize != newSpriteSize)
        {
            newSpriteSize.x *= labelSize.x;
            newSpriteSize.y *= labelSize.y;

            // The left border cancels out: width is text + border.z - border.x + 2*paddingX, and
            // height adds border.w - border.y + 2*paddingY.
            newSpriteSize.x += Sprite.border.x + Sprite.border.z + ((paddingX - Sprite.border.x) * 2);
            newSpriteSize.y += Sprite.border.y + Sprite.border.w + ((paddingY - Sprite.border.y) * 2);
            newSpriteSize.z = 1;

            spriteTransform.localScale = newSpriteSize;
            lastLabelSize = Label.relativeSize;
        }
    }
}
