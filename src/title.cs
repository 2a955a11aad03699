/*
 * Title screen: FadeOut starts a half-second veil fade, and StartGame loads the level selection
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Title : MonoBehaviour
{
    public Veil veil;

    public void FadeOut()
    {
        veil.maxTime = 0.5f;
        veil.fadeOut = true;
        veil.gameObject.SetActive(true);
    }

    public void StartGame()
    {
        SceneManager.LoadScene("level_select");
    }
}
