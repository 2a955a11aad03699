using UnityEngine;

public class Plat : MonoBehaviour
{
}
