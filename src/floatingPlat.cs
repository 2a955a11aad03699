/*
 * Makes a one-way platform: its collider is solid only while the avatar is falling or standing on
 * this object.
 */
using UnityEngine;

public partial class FloatingPlat : MonoBehaviour
{
    public BoxCollider2D box;
    public Avatar avatar;

    private void Update()
    {
        // プレイヤーが落下中か、プレイヤーをのせている時だけ当たり判定オン
        box.enabled = avatar.GoingDown()
            || avatar.CurrentPlat() == gameObject;
    }
}
