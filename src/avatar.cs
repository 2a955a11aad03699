/*
 * Player character that runs along platforms, jumps and respawns, and is always kept within
 * maxNPCDistance of the NPC. The collision callbacks record the platform, the surface direction
 * and the gravity, and count contacts. FixedUpdate turns these, together with the Move and Jump
 * input, into velocity. Update only handles blinking after a respawn. Once Stop disables input,
 * FixedUpdate only cancels horizontal speed, and GoingDown and CurrentPlat expose the grounded
 * state to other objects.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public partial class Avatar : MonoBehaviour
{
    public float maxNPCDistance, jumpElapTime;
    /// <summary>
    /// jumpTime counts seconds since a jump started; jumpAmount is the jump strength, set to 130
    /// when a jump begins.
    /// </summary>
    float jumpTime, jumpAmount;
    public Vector2 velocity, fastVelocity;
    Vector2 forward;
    public Animator jumpAnimator;
    public SpriteRenderer render;
    public PlayerInput input;
    public NPC NPC;
    public Rigidbody2D body;
    public GameObject running, jumping;
    Transform plat;
    bool respawned, jump;
    /// <summary>
    /// Number of colliders currently touching; the avatar may start a jump only while this is above
    /// zero.
    /// </summary>
    int colCount;

    public Avatar() : base()
    {
        maxNPCDistance = 3f;
        velocity = new Vector2(3f, 0f);
        fastVelocity = new Vector2(3.5f, 0f);
        jumpElapTime = 0.2f;
    }

    private void Start()
    {
        jumpAnimator.speed = 2f;
    }

    private void Update()
    {
        // リスポーンしたとき、点滅表示
        if (respawned) render.enabled = Mathf.PingPong(Time.time * 24f, 1.0f) < 0.5f;
    }

    /// <summary>
    /// Ground speed is velocity + key.x * fastVelocity when the avatar is within maxNPCDistance of
    /// the NPC or presses toward it, otherwise plain velocity. Both are multiplied component-wise
    /// by forward, so with forward (1, 0) and key.x 1 the speed is 3 + 3.5 = 6.5, and with key.x -1
    /// it is -0.5. Because velocity has zero y, only forward's x matters.
    /// </summary>
    private void FixedUpdate()
    {
        // Stop clears input.enabled; from then on only the else branch runs.
        if (input.enabled)
        {
            // キーを読む
            Vector2 key = input.actions["Move"].ReadValue<Vector2>();

            // プレイヤーが足場に立っているとき
            if (plat != null && !jump)
            {
                // NPCとの距離が離れるとき移動速度を上げる
                if (Mathf.Abs(transform.position.x - NPC.transform.position.x) < maxNPCDistance ||
                    (key.x < 0f && transform.position.x > NPC.transform.position.x) ||
                    (key.x > 0f && transform.position.x < NPC.transform.position.x))
                    body.velocity = (velocity + key.x * fastVelocity) * forward;
                else body.velocity = velocity * forward;
            }

            // ジャンプ状態初期設定
            if (jump && jumpTime == 0f) body.AddForce(Vector2.up * jumpAmount * 2f);
            // ジャンプ途中
            if (jump)
            {
                // 経過時間加算処理
                jumpTime += Time.fixedDeltaTime;
                // ジャンプ時間を超えたらジャンプ状態解除
                if (jumpTime >= jumpElapTime) jump = false;
            }

            // キーを押してかつジャンプ状態でないかつ足場に立っているとき
            if (input.actions["Jump"].ReadValue<float>() > 0f && !jump && colCount > 0)
            {
                // ジャンプSE
                Audio.instance.PlayAt(8);

                // ジャンプに入る最初
                body.gravityScale = 1f; // 足場との抵抗を解除
                // The jump key is read after the force step, so the force of jumpAmount * 2 = 260
                // is applied on the next FixedUpdate, while jumpTime is still 0. jump then stays
                // true for jumpElapTime, for example 10 steps of 0.02 s, which skips the
                // ground-speed step so the force isn't overwritten.
                jumpTime = 0f; // 経過時間初期化
                jumpAmount = 130f; // ジャンプ力
                jump = true; // ジャンプ状態

                // ジャンプアニメーション
                running.SetActive(false);
                jumping.SetActive(true);
            }


            // プレイヤーの高さが-3より下の時、落下。初期地点にリスポーン
            if (transform.position.y < -3f)
            {
                // 落下SE
                Audio.instance.PlayAt(10);

                // Makes Update blink the sprite until the next landing while not jumping clears
                // it.
                respawned = true;
                body.velocity = velocity; // 初速度
                // Respawns one unit left of and one unit above the NPC.
                transform.position = new Vector3(NPC.transform.position.x - 1f, NPC.transform.position.y + 1f, 0f);

                // 走る
                running.SetActive(true);
                jumping.SetActive(false);
            }

            // NPCとの距離が離れすぎていたら、NPCの横幅まで近くする
            if (Mathf.Abs(transform.position.x - NPC.transform.position.x) > maxNPCDistance)
            {
                // Clamps to exactly maxNPCDistance on the same side; for example, NPC at x 10 and
                // avatar at 5.2 puts the avatar at 7.
                if (transform.position.x < NPC.transform.position.x) transform.position = new Vector3(NPC.transform.position.x - maxNPCDistance, transform.position.y, transform.position.z);
                else transform.position = new Vector3(NPC.transform.position.x + maxNPCDistance, transform.position.y, transform.position.z);
            }
        }
        else
        {
            // レベルクリアか、ゲームオーバーになった時
            Vector2 vel = body.velocity; // 現在の速度を取得
            // Vertical speed is kept, so the avatar still falls under gravity.
            vel.x = 0f; // 横方向の動きをアニメーションに合わせて止める
            body.velocity = vel; // 現在の速度を再設定
        }
    }

    /// <summary>
    /// Landing while not jumping records the platform, derives forward and sets gravity 4; landing
    /// during a jump only raises colCount, so the jump keeps its direction.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        // ジャンプ中でないとき、足場を記憶と進行方向決定
        // ジャンプ中は進行方向変更をしない
        if (!jump)
        {
            // ジャンプ中以外
            respawned = false; // リスポーン解除
            render.enabled = true; // レンダリングONを保険に掛ける

            // 足場の transform を記憶
            plat = col.collider.transform;

            // 進行方向を調整、ローテーション方向は左回転
            forward = Rotate(col.GetContact(0).normal, -90f * Mathf.Deg2Rad);

            // ジャンプ状態でないときの重力
            body.gravityScale = 4f;

            // 初期走るアニメーション
            running.SetActive(true);
            jumping.SetActive(false);
        }

        // 足場との接触
        colCount++;
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        // The avatar counts as airborne only when its last contact ends, so moving between two
        // touching platforms keeps it grounded.
        --colCount;
        if (colCount == 0)
        {
            plat = null; // 足場を解除
            body.gravityScale = 1f; // 空中の重力
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // 弾丸に当たった場合
        if (col.transform.parent != null)
        {
            // A bullet is found through the parent of the collider that was hit; the bullet is
            // destroyed with no other effect on the avatar.
            Bullet hit = col.transform.parent.GetComponent<Bullet>();
            if (hit != null)
            {
                // 被弾SE
                Audio.instance.PlayAt(2);

                Destroy(hit.gameObject); // 被弾
            }
        }
    }

    /// <summary>
    /// 落下中かどうか
    /// </summary>
    /// <returns></returns>
    public bool GoingDown()
    {
        // FloatingPlat reads this to decide when its collider is solid.
        if (plat != null) return false; // 足場の上にいる場合
        return body.velocity.y < 0f; // 落下中の場合を返す
    }

    /// <summary>
    /// 現在位置する足場を返す
    /// </summary>
    /// <returns></returns>
    public GameObject CurrentPlat()
    {
        if (plat == null) return null; // 足場に立っていない場合
        return plat.gameObject; // GameObjectを返す
    }

    /// <summary>
    /// ゲームオーバー
    /// 入力を止める
    /// </summary>
    public void Stop()
    {
        input.enabled = false;
    }

    /// <summary>
    /// ベクトル回転メソッド
    /// </summary>
    /// <param name="v">変更元</param>
    /// <param name="delta">ある角度（ラジアン）</param>
    /// <returns></returns>
    Vector2 Rotate(Vector2 v, float delta)
    {
        // Standard 2D rotation; with -90 degrees an upward normal (0, 1) becomes (1, 0), so
        // forward points right along the surface.
        return new Vector2(v.x * Mathf.Cos(delta) - v.y * Mathf.Sin(delta), v.x * Mathf.Sin(delta) + v.y * Mathf.Cos(delta));
    }
}
