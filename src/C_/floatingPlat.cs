using UnityEngine;

public partial class FloatingPlat : MonoBehaviour
{
    private void Update()
    {
        // プレイヤーが落下中か、プレイヤーをのせている時だけ当たり判定オン
        box.enabled = avatar.GoingDown()
            || avatar.CurrentPlat() == gameObject;
    }
}
