/*
 * Resizes a box collider to the sprite's local scale whenever the width or height of that scale
 * changes. The collider's centre is placed half the width to the right of the sprite and half the
 * height below its starting y.
 */
using UnityEngine;

/// <summary>
/// Match box collider to attached UI sprite region and center
/// </summary>
public class MatchColliderToSpriteSize : MonoBehaviour
{

    public UISprite sprite;
    public BoxCollider boxCollider;

    private Vector3 lastColliderSize;
    private float originalY;

    void Start()
    {
        lastColliderSize = new Vector3(0, 0, 0);
        // This is read only once in Start, so later vertical moves of the sprite are not followed
        // by the collider.
        originalY = sprite.transform.localPosition.y;
    }

    void Update()
    {
        RefreshNow();
    }
    
    public void RefreshNow()
    {        
        Transform spriteTransform = sprite.transform;
        Vector3 spriteSize = spriteTransform.localScale;
        
        //expensive check skip
        if ( spriteSize.x != lastColliderSize.x || spriteSize.y != lastColliderSize.y )
        {         
            boxCollider.size = spriteSize;
            boxCollider.center = new Vector3(spriteSize.x / 2, originalY - spriteSize.y / 2, boxCollider.center.z);

            lastColliderSize = spriteSize;
        }
    }
}
