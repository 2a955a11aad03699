/*
 * Full-screen fade. On enable it starts clear when fading out or black when fading in, then lerps
 * over maxTime. A finished fade-in deactivates the object, and a finished fade-out invokes
 * OnFadeOut.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Veil : MonoBehaviour
{
    public float maxTime;
    float time;
    public bool fadeOut;
    public Image image;
    public UnityEvent OnFadeOut;

    public Veil() : base()
    {
        maxTime = 1f;
    }

    private void OnEnable()
    {
        time = 0f;

        // 状態に合わせた開始点に
        image.color = fadeOut ? Color.clear : Color.black;
    }

    private void Update()
    {
        time += Time.deltaTime;
        // Clamping makes time == maxTime exact, so the end step runs; for example, maxTime 0.5 and
        // time 0.25 gives half-black in either direction.
        if (time > maxTime) time = maxTime;

        // スクリーンの視認性を描画
        // フェードアウトは0～1
        // フェードインは1～0
        image.color = Color.Lerp(Color.clear, Color.black, fadeOut ? time / maxTime : 1f - time / maxTime);

        if (time == maxTime)
        {
            if (fadeOut) OnFadeOut?.Invoke();
            else gameObject.SetActive(false);
        }
    }
}
