/*
 * Holds the jump strength an NPC takes when it enters this trigger; LevelGen overwrites it for
 * each gap.
 */
using UnityEngine;

public partial class Launcher : MonoBehaviour
{
    public float amount;

    public Launcher() : base()
    {
        amount = 120f;
    }
}
