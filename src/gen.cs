/*
 * Enemy spawner that, while the target is within 5 units, fires a Bullet into container every
 * spawnRate seconds. Stop disables the component, which halts Update.
 */
using UnityEngine;

public partial class Gen : MonoBehaviour
{
    public float forwardDistance, spawnRate;
    float spawnTime;
    public Transform target, container;
    public Bullet bullet;

    public Gen() : base()
    {
        forwardDistance = 1f;
        spawnRate = 1f;
    }

    private void Update()
    {
        // プレイヤーまで5以内ならスポーン開始
        if (Vector3.Distance(transform.position, target.transform.position) < 5f)
        {
            spawnTime += Time.deltaTime;
            // The timer restarts at 0 after each shot and pauses without resetting while the
            // target is out of range.
            if (spawnTime > spawnRate)
            {
                // ロケットSE
                Audio.instance.PlayAt(Random.Range(0f, 1f) < 0.5f ? 5 : 6);

                spawnTime = 0f;
                Bullet b = Instantiate(bullet);
                b.transform.parent = container.transform;
                b.transform.position = transform.position;
                // Aims forwardDistance to the right of the target; Bullet.Start then sends the
                // bullet along this facing.
                b.transform.LookAt(target.transform.position + Vector3.right * forwardDistance);
                b.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// ゲームオーバーで止まる
    /// </summary>
    public void Stop()
    {
        enabled = false;
    }
}
