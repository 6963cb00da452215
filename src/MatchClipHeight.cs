using UnityEngine;

[RequireComponent (typeof(UIPanel))]
public class MatchClipHeight : MonoBehaviour {

    public GameObject objectToMatchFrom;
    public float marginY = 0;
    public float offsetY = 0;

    private float myYSize = 0;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start ()
    {

    }
	
    /// <summary>
    /// Update this instance.
    /// </summary>
	void Update ()
    {
        if ( objectToMatchFrom == null )
        {
            return;
        }
        float labelY = objectToMatchFrom.transform.localScale.y;
        // Work only when the source height has changed since the last applied value.
        if ( ( objectToMatchFrom != null ) && ( myYSize != labelY ) )
        {
            myYSize = labelY;

            // Get the UI Panel
            UIPanel myPanel = GetComponent<UIPanel>();

            // Adjust the panel clipping
            Vector4 range = myPanel.clipRange;
            // This reads the old height w before it is overwritten: an old w of 400 and a new size
            // of 300 give y 50.
            range.y = ( range.w - myYSize ) / 2;
            range.w = myYSize + marginY;
            myPanel.clipRange = range;

            // Adjust the Ui panel offset
            Vector3 pos = myPanel.transform.localPosition;
            // The panel moves against the clip offset so the clipped area stays put, then offsetY
            // is added.
            pos.y = -range.y + offsetY;            
            myPanel.transform.localPosition = pos;
        }
	}
}
