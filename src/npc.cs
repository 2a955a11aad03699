/*
 * Companion character that walks platforms at velocity, jumps on entering a Launcher trigger and
 * loses HP to bullets. The collision callbacks record platform, direction and gravity as the
 * avatar's do, and FixedUpdate applies them. Update flashes the sprite for maxDamageTime after a
 * hit. The dying and idle objects double as state: while either is active, horizontal motion
 * stops. OnDamage and OnDeath let other components react.
 */
using UnityEngine;
using UnityEngine.Events;

public partial class NPC : MonoBehaviour
{
    public Vector2 velocity;
    Vector2 forward;
    public int HP, maxHP;
    int colCount;
    public float jumpElapTime, maxDamageTime;
    /// <summary>
    /// damageTime runs from 0 after a hit up to maxDamageTime; at maxDamageTime the NPC is not
    /// flashing.
    /// </summary>
    float damageTime, jumpTime, jumpAmount;
    public SpriteRenderer render;
    public Rigidbody2D body;
    public GameObject running, jumping, dying, idle;
    Transform plat;
    bool jump;
    public UnityEvent OnDamage, OnDeath;

    public NPC() : base()
    {
        velocity = Vector2.zero;
        HP = 100;
        maxHP = 100;
        jumpElapTime = 0.2f;
        maxDamageTime = 1f;
    }

    private void Start()
    {
        // Starting at the limit means there is no flash before the first hit.
        damageTime = maxDamageTime;
    }

    private void Update()
    {
        if (damageTime < maxDamageTime) // ダメージ中
        {
            damageTime += Time.deltaTime;

            // 白と赤を点滅させる
            render.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time * 12f, 1f));
        }
        else if (damageTime > maxDamageTime)
        {
            // The overshoot after the last flash frame lands here once, snapping back to the
            // limit; after that neither branch runs until the next hit.
            damageTime = maxDamageTime;
            // 色を戻す
            render.color = Color.white;
        }
    }

    /// <summary>
    /// The jump force adds jumpAmount to the right as well as twice upward, so a launcher amount of
    /// 60 gives (60, 120). It is applied once, on the first FixedUpdate after the trigger while
    /// jumpTime is 0. A fall below -3 respawns the NPC at the camera's x at height 2.
    /// </summary>
    private void FixedUpdate()
    {
        // 死亡中か待機中は横移動を止める
        if (dying.gameObject.activeSelf || idle.gameObject.activeSelf)
        {
            Vector2 v = body.velocity;
            v.x = 0f;
            body.velocity = v;
            // Returning here also skips the jump and respawn steps while dying or idle.
            return;
        }

        // NPCが足場に立っているとき
        if (plat != null && !jump)
            body.velocity = velocity * forward;

        // ジャンプ状態初期設定
        // ジャンプ時のため足場と向きを考慮しない
        if (jump && jumpTime == 0f) body.AddForce(Vector2.up * jumpAmount * 2f + Vector2.right * jumpAmount);
        // ジャンプ途中
        if (jump)
        {
            // 経過時間加算処理
            jumpTime += Time.fixedDeltaTime;
            // ジャンプ時間を超えたらジャンプ状態解除
            if (jumpTime >= jumpElapTime) jump = false;
        }


        // NPCの高さが-3より下の時、落下したとみなしカメラを参考に初期地点にリスポーン
        if (transform.position.y < -3f)
        {
            body.velocity = Vector2.zero; // 初速度を0に戻す

            // カメラの座標から初期地点を設定
            transform.position = new Vector3(Camera.main.transform.position.x, 2f, 0f);
        }
    }

    /// <summary>
    /// Same landing logic as the avatar's, except running stays off while the dying object is
    /// active.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        // ジャンプ中でないとき、足場を記憶と進行方向決定
        // ジャンプ中は進行方向変更をしない
        if (!jump)
        {
            // ジャンプ中以外
            // 足場の transform を記憶
            plat = col.collider.transform;

            // 進行方向を調整、ローテーション方向は左回転
            forward = Rotate(col.GetContact(0).normal, -90f * Mathf.Deg2Rad);

            // ジャンプ状態でないときの重力
            body.gravityScale = 4f;

            // 初期走るアニメーション
            running.SetActive(!dying.gameObject.activeSelf);
            jumping.SetActive(false);
        }

        // 足場との接触
        colCount++;
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        // Contacts are counted, so leaving one of two touching platforms keeps the NPC grounded.
        if (--colCount == 0)
        {
            plat = null; // 足場を解除
            body.gravityScale = 1f; // 空中の重力
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // ジャンプ装置に跳ねた場合
        if (!jump)
        {
            // A launcher is checked only when not already jumping, so triggers entered mid-jump
            // are ignored.
            Launcher l = col.GetComponent<Launcher>();
            if (l != null)
            {
                // 発射SE
                Audio.instance.PlayAt(3);

                // ジャンプに入る最初
                body.gravityScale = 1f; // 足場との抵抗を解除
                jumpTime = 0f; // 経過時間初期化
                jumpAmount = l.amount; // ジャンプ力
                jump = true; // ジャンプ状態

                // ジャンプアニメーション
                running.SetActive(false);
                jumping.SetActive(!dying.gameObject.activeSelf);
            }
        }

        // 弾丸に当たった場合
        if (col.transform.parent != null && !dying.gameObject.activeSelf)
        {
            // The Bullet is looked up on the parent of the collider that was hit; hits are ignored
            // while dying.
            Bullet hit = col.transform.parent.GetComponent<Bullet>();

            if (hit != null)
            {
                Destroy(hit.gameObject); // 被弾

                // HP is clamped at 0, so a hit at HP 1 and a larger overkill both end at exactly
                // 0, which triggers death once; the dying check then blocks later hits.
                HP -= hit.damage; // HPの減算

                // HPは0以下にならない
                if (HP <= 0) HP = 0;

                // ダメージからの経過時間初期化
                damageTime = 0f;

                // ダメージ通知
                OnDamage?.Invoke();

                // HPが減り切ったときの処理
                if (HP == 0)
                {
                    // 死亡SE
                    Audio.instance.PlayAt(4);

                    running.SetActive(false);
                    jumping.SetActive(false);
                    dying.SetActive(true);

                    // Invoked after OnDamage for the same hit.
                    OnDeath?.Invoke();
                }
                else // 生存SE
                    Audio.instance.PlayAt(Random.Range(0f, 1f) < 0.5f ? 0 : 1);
            }
        }
    }

    /// <summary>
    /// Gameplayの Update で止める
    /// </summary>
    public void Stop()
    {
        // Activating idle makes FixedUpdate stop horizontal movement.
        running.SetActive(false);
        jumping.SetActive(false);
        dying.SetActive(false);
        idle.SetActive(true);
    }

    /// <summary>
    /// ベクトル回転メソッド
    /// </summary>
    /// <param name="v">変更元</param>
    /// <param name="delta">ある角度（ラジアン）</param>
    /// <returns></returns>
    Vector2 Rotate(Vector2 v, float delta)
    {
        // Same rotation as the avatar's: -90 degrees turns normal (0, 1) into forward (1, 0).
        return new Vector2(
            v.x * Mathf.Cos(delta) - v.y * Mathf.Sin(delta),
            v.x * Mathf.Sin(delta) + v.y * Mathf.Cos(delta));
    }
}
