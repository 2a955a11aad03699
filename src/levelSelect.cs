/*
 * Menu scene whose buttons start a half-second veil fade; GoNext loads gameplay if FadeToGame set
 * next, otherwise title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class LevelSelect : MonoBehaviour
{
    public Veil veil;
    bool next;

    public void FadeToTitle()
    {
        FadeOut();
    }

    public void FadeToGame()
    {
        next = true;
        FadeOut();
    }

    public void GoNext()
    {
        SceneManager.LoadScene(next ? "gameplay" : "title");
    }

    void FadeOut()
    {
        veil.maxTime = 0.5f;
        veil.fadeOut = true;
        veil.gameObject.SetActive(true);
    }
}
