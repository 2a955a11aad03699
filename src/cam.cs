/*
 * Follows the target horizontally, and vertically at the offset it had at Start, but never goes
 * below minY.
 */
using UnityEngine;

public partial class Cam : MonoBehaviour
{
    public float minY;
    float targetDistance;
    public Transform target;

    public Cam() : base()
    {
        minY = -1.3f;
    }

    /// <summary>
    /// The offset is captured once, so the camera's height in the scene sets the follow height.
    /// </summary>
    private void Start()
    {
        // プレイヤーとの距離を計算
        targetDistance = transform.position.y - target.transform.position.y;
    }

    private void Update()
    {
        // プレイヤーとの距離からカメラの目標の高さを計算
        float targetHeight = targetDistance + target.transform.position.y;

        // カメラの移動
        transform.position = new Vector3(
            target.transform.position.x, // X座標はプレイヤーに合わせる
            targetHeight > minY ? targetHeight : minY, // 目標の高さか最小の高さか、大きいほうに合わせる
            transform.position.z); // Z座標は今の設定を使う
    }
}
