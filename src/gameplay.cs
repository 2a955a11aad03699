/*
 * Tracks the level outcome. Update declares a win once the NPC passes maxLevelSize, and GameOver
 * records a loss and halts the avatar and every spawner. After maxTime seconds the matching win or
 * over panel appears. The fade methods start the veil, and GoNext chooses the next scene from the
 * next flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Gameplay : MonoBehaviour
{
    public float maxLevelSize, maxTime;
    float time;
    int result; // 0: プレイ中 1: クリア 2: ゲームオーバー
    bool next;
    public NPC NPC;
    public Avatar avatar;
    public GameObject heart, win, over;
    public Transform lifeGauge;
    /// <summary>
    /// Every spawner in the scene, gathered in Start after LevelGen has created them in its Awake.
    /// </summary>
    Gen[] gens;
    public Veil veil;

    public Gameplay() : base()
    {
        maxLevelSize = 145f;
        maxTime = 2f;
    }

    private void Start()
    {
        // レベル生成で作られた敵を記憶
        gens = FindObjectsOfType<Gen>();
    }

    private void Update()
    {
        // 遷移時間カウント
        if (result > 0 && time < maxTime)
        {
            // Time counts only once a result exists and stops at maxTime, so each panel activates
            // once.
            time += Time.deltaTime;
            if (time >= maxTime)
            {
                if (result == 1 && !win.gameObject.activeSelf) win.gameObject.SetActive(true);
                if (result == 2 && !over.gameObject.activeSelf) over.gameObject.SetActive(true);
            }
        }

        // NPCがステージの最後を超えたら勝ち
        if (NPC.transform.position.x > maxLevelSize && result == 0)
        {
            // ワープSE
            Audio.instance.PlayAt(9);

            NPC.Stop();
            avatar.Stop();
            heart.SetActive(true);
            result = 1;
        }
    }

    /// <summary>
    /// ライフゲージの更新
    /// </summary>
    public void RefreshLifeGauge()
    {
        // HPの割合でスケール
        lifeGauge.localScale = new Vector3((float)NPC.HP / NPC.maxHP, 1f, 1f);
    }


    /// <summary>
    /// ゲームオーバー
    /// </summary>
    public void GameOver()
    {
        avatar.Stop();
        for (int i = 0; i < gens.Length; i++)
        {
            gens[i].Stop();
        }

        result = 2;
    }



    public void FadeBack()
    {
        next = true;
        FadeOut();
    }

    public void FadeAndReplay()
    {
        FadeOut();
    }


    public void GoNext()
    {
        // Only FadeBack sets next; FadeAndReplay leaves it false, so the gameplay scene reloads.
        SceneManager.LoadScene(next ? "level_select" : "gameplay");
    }

    public void TogglePause()
    {
        // Any scale other than 1 counts as paused and becomes 1.
        Time.timeScale = Time.timeScale == 1f ? 0 : 1;
    }

    void FadeOut()
    {
        veil.maxTime = 0.5f;
        veil.fadeOut = true;
        veil.gameObject.SetActive(true);
    }
}
