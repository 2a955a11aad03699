/*
 * References LevelGen uses on each platform: the renderer's object, the right end for chaining the
 * next platform, and the launcher.
 */
using UnityEngine;

public class Plat : MonoBehaviour
{
    public GameObject inner; // スプライトと当たり判定
    public Transform endpoint; // 右端
    public Launcher launcher;
}
