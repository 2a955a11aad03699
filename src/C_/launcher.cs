using UnityEngine;

public partial class Launcher : MonoBehaviour
{
    public Launcher() : base()
    {
        amount = 120f;
    }
}
