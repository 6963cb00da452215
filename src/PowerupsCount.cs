/*
 * Polls User.getPowerups about once a second and writes the count to this object's UILabel only
 * when it changes. lastCount starts at -1 and nextUpdate at 0, so the first frame shows the count.
 */
using UnityEngine;

public class PowerupsCount : MonoBehaviour
{
    float nextUpdate;
    float updateRate = 1;

    int lastCount = -1;

    void Start ()
    {
    }
    void Update ()
    {
        nextUpdate -= Time.deltaTime;
        if (nextUpdate <= 0)
        {
            int count = User.getPowerups();
            if (count != lastCount)
            {
                UpdatePowerupsCount(count);
                lastCount = count;
            }
            nextUpdate = updateRate;
        }
    }

    void UpdatePowerupsCount (int count) {
        gameObject.GetComponent<UILabel>().text = "" + count;
    }
}
