/*
 * After maxTime seconds, starts the veil fade once, guarded by veil.fadeOut and using the veil's
 * own maxTime; GotoTitle loads the title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Splash : MonoBehaviour
{
    public float maxTime;
    float time;
    public Veil veil;

    public Splash() : base()
    {
        maxTime = 2f;
    }

    private void Update()
    {
        time += Time.deltaTime;

        // 時間が経つとタイトルへ
        if (time > maxTime && !veil.fadeOut)
        {
            veil.fadeOut = true;
            veil.gameObject.SetActive(true);
        }
    }

    public void GotoTitle()
    {
        SceneManager.LoadScene("title");
    }
}
