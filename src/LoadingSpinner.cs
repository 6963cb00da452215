/*
 * Pins this object's local z at -450 every frame. If a spinner is set, it turns it about the axis
 * at spinRate*1000 degrees per second.
 */
using UnityEngine;

public class LoadingSpinner : MonoBehaviour {
	
	public Transform spinner;
    public float spinRate = -0.5f;
    public float spinStep = 0;
    public Vector3 axis = Vector3.forward;

	private float newRotation;
	private float tmpRotation;

	void Start () 
	{

	}	
	
	void Update () 
    {
		Vector3 current = transform.localPosition;
		if (current.z != -450)
		{
			current.z = -450;
			transform.localPosition = current;
		}
		
		if (spinner != null) 
        {
			tmpRotation += spinRate*1000*Time.deltaTime;
            if ( spinStep == 0 ) 
            {
                newRotation = tmpRotation;
            }
            else 
            {
                // When spinStep is set, the angle snaps up to the next multiple, so with spinStep
                // 30 an accumulated 47 degrees is shown as 60.
                newRotation = Mathf.Ceil(tmpRotation / spinStep) * spinStep;
            }
		    spinner.rotation = Quaternion.AngleAxis(newRotation,axis);
		}
	}
}
