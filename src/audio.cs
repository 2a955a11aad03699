/*
 * Keeps one shared instance and plays its audio channels by index. The instance stays null until
 * Start runs. PlayAt rewinds the chosen channel to 0 before playing, so a repeated sound restarts
 * from the beginning.
 */
using UnityEngine;

// コンポーネントを追加したら、SEを順に登録
public partial class Audio : MonoBehaviour
{
    public AudioSource[] channels;
    static Audio _instance;

    // 静的変数でコンポーネントを参照できるようにする
    public static Audio instance { get { return _instance; } }

    // 自身を静的変数に登録
    void Start()
    {
        _instance = this;
    }

    /// <summary>
    /// 音を鳴らす
    /// </summary>
    /// <param name="index">登録した順</param>
    public void PlayAt(int index)
    {
        channels[index].time = 0f;
        channels[index].Play();
    }
}
