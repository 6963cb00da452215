/*
 * Scales this object so that, after a part of the screen that grows with screen width is taken
 * away, it fills the remaining height. Only x and y are scaled.
 */
using UnityEngine;

public class ScaleToFillHeight : MonoBehaviour
{
    public float originalHeight = 397;
    public float originalScreenWidth = 768;
    public float originalScreenHeight = 1024;
    // campo razão entre a altura ocupada e a largura da tela original
    private float occupiedHeightRatio = 1;

    void Start ()
    {
        // With the defaults, (1024 - 397) / 768 is about 0.816 of the width taken up. It is
        // computed once, so later field edits have no effect.
        occupiedHeightRatio = (originalScreenHeight - originalHeight) / originalScreenWidth;
    }

    void Update ()
    {
        float screenHeight = Screen.height;
        float screenWidth = Screen.width;

        // At 640x1136, 640 × 0.816 ≈ 522 is taken, leaving about 614, so the scale is 614 / 397 ≈
        // 1.55.
        float occupiedHeightActual = screenWidth * occupiedHeightRatio;
        float heightActual = screenHeight - occupiedHeightActual;

        float oldNewRatio = heightActual/originalHeight;

        Vector3 localScale = transform.localScale;
        if (localScale.x != oldNewRatio)
        {
            localScale.x = oldNewRatio;
            localScale.y = oldNewRatio;
            transform.localScale = localScale;
        }
    }
}
