/*
 * Jitters an object by cycling its scale through normal, y-flipped and x-flipped, each for a third
 * of maxTime.
 */
using UnityEngine;

public partial class Noise : MonoBehaviour
{
    public float maxTime;
    float time;

    public Noise() : base()
    {
        maxTime = 0.2f;
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (time >= maxTime) time -= maxTime;

        // With maxTime 0.2, time 0.1 gives 0.1 / 0.2 * 3 = 1.5, which truncates to case 1;
        // subtracting maxTime on wrap keeps the overshoot.
        switch ((int)(time / maxTime * 3f))
        {
            case 0: transform.localScale = Vector3.one; break;
            case 1: transform.localScale = Vector3.down + Vector3.right + Vector3.forward; break;
            case 2: transform.localScale = Vector3.up + Vector3.left + Vector3.forward; break;
            case 3: transform.localScale = Vector3.down + Vector3.left + Vector3.forward; break;
        }
    }
}
