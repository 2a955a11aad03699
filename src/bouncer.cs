/*
 * Makes an object bob in arcs that settle where it stood when enabled. Each cycle of maxTime rises
 * during its first half and falls during its second, shaped by Ease. Bounce restarts the cycle,
 * optionally at a random point in it.
 */
using UnityEngine;

public partial class Bouncer : MonoBehaviour
{
    public float maxTime, maxHeight;
    float time, height;
    public bool randomizeStart, useEaseOut;
    Vector3 startPosition, position;

    public Bouncer() : base()
    {
        maxTime = 1f;
        maxHeight = 1f;
        randomizeStart = true;
    }

    // 有効化されたとき開始位置を記憶
    private void OnEnable()
    {
        startPosition = transform.position;
        Bounce();
    }

    private void Update()
    {
        time += Time.deltaTime;
        // Clamping makes the time == maxTime check fire once per cycle; at that moment the lerp
        // reaches startPosition and the arc term is Ease(0), so position resets to startPosition.
        if (time > maxTime) time = maxTime;

        // 経過時間が半分を超えたら下移動開始
        float delay = maxTime / 2f;

        // 開始位置へ戻りながら上下に跳ねる
        transform.position = Vector3.Lerp(position, startPosition, time / maxTime) +
            Vector3.up * height * (time < delay ? Ease(time / delay) : Ease(1f - ((time - delay) / delay)));

        // 経過時間が最大に達したら
        if (time == maxTime)
        {
            // 経過時間の初期化
            time = 0;

            // 現在位置を記録
            position = transform.position;

            // 高さの初期化
            height = maxHeight;
        }
    }

    /// <summary>
    /// 機能の再起動
    /// </summary>
    public void Bounce()
    {
        // 経過時間をランダムで初期化
        time = randomizeStart ? Random.Range(0f, maxTime) : 0f;

        // 現在位置を記憶
        position = transform.position;

        // 高さの初期化
        height = maxHeight;
    }

    float Ease(float t)
    {
        // Cubic ease-out, where t 0.5 gives -0.125 + 1 = 0.875; otherwise ease-in-out, where t 0.5
        // gives 0.5.
        if (useEaseOut) return --t * t * t + 1;
        return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
    }
}
