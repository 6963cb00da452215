/*
 * Keeps this object's local scale equal to its starting scale times its parent's current scale,
 * recalculating only when the parent's scale changes. For example, start (2,2,1) with parent
 * (0.5,0.5,1) gives (1,1,1). A parent is required from Start onward.
 */
using UnityEngine;

public class ScalableSprite : MonoBehaviour
{
    Vector3 origScale = new Vector3(1, 1, 1);
    Vector3 lastFatherScale = new Vector3(1, 1, 1);

    void Start () {
        origScale = transform.localScale;
        lastFatherScale = transform.parent.localScale;
    }

    void Update () {
        if (lastFatherScale != transform.parent.localScale)
        {
            transform.localScale = new Vector3(
                origScale.x * transform.parent.localScale.x,
                origScale.y * transform.parent.localScale.y,
                origScale.z * transform.parent.localScale.z);

            lastFatherScale = transform.parent.localScale;
        }
    }
}
