/*
 * Floating pickup that is kinematic while it bounces. An avatar touch turns physics on so it
 * drops; once it falls below minY it is held at minY and resumes bouncing. An NPC touch, detached
 * or not, refills HP, raises OnCured and destroys the pill.
 */
using UnityEngine;
using UnityEngine.Events;

public partial class Pill : MonoBehaviour
{
    public float minY;
    bool detached;
    public Bouncer bouncer;
    public Rigidbody2D body;
    public UnityEvent OnCured;

    public Pill() : base()
    {
        minY = 1.45f;
    }

    private void FixedUpdate()
    {
        // ワールド座標での位置を取得
        Vector3 pos = transform.position;

        // yがminYより下で切り離し後、ふわふわ再開
        if (pos.y < minY && detached)
        {
            // 高さを初期化
            pos.y = minY;

            // 位置を再設定
            transform.position = pos;

            // ふわふわ状態開始
            bouncer.enabled = true;
            // Re-enabling bouncer runs its OnEnable, so bobbing resumes around this clamped
            // position.
            body.isKinematic = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // プレイヤーが触れた場合のみ
        if (col.transform.GetComponent<Avatar>() != null && !detached)
        {
            bouncer.enabled = false; // ふわふわ解除
            body.isKinematic = false; // 物理演算に入る
            // detached stays true, so later avatar touches have no effect.
            detached = true; // 切り離し
        }

        // NPCに触れた場合
        NPC n = col.transform.GetComponent<NPC>();
        if (n != null)
        {
            // 治癒SE
            Audio.instance.PlayAt(7);

            n.HP = n.maxHP; // 全開

            OnCured?.Invoke(); // 回復を通知
            Destroy(gameObject); // 破壊
        }
    }
}
