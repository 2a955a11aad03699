/*
 * Builds the level once in Awake. Groups of random platforms are chained end to end with random
 * gaps until x reaches maxLevelSize. Groups of enemy spawners are then placed from x 8 up to the
 * boss room. Only the last platform of each group keeps its launcher, whose strength scales with
 * the gap after it.
 */
using UnityEngine;

public partial class LevelGen : MonoBehaviour
{
    public int maxPlatGroupSize, maxEnemyGroupSize;
    public float minGapSize, maxGapSize, minEnemyGapSize, maxEnemyGapSize, maxLevelSize, bossRoomSize;
    public Plat[] plats;
    public Gen[] enemies;

    public LevelGen() : base()
    {
        maxPlatGroupSize = 10;
        minGapSize = 1f;
        maxGapSize = 2f;
        maxEnemyGroupSize = 9;
        minEnemyGapSize = 4f;
        maxEnemyGapSize = 8f;
        maxLevelSize = 128f;
        bossRoomSize = 8f;
    }

    /// <summary>
    /// Enemy groups use Random.Range(1, 9), so each places 0 to 7 spawners one unit apart, odd i
    /// taking enemies[1] and even i enemies[0]. Groups are separated by minEnemyGapSize to
    /// maxEnemyGapSize, and placement stops before maxLevelSize - bossRoomSize, 120 by default.
    /// </summary>
    private void Awake()
    {
        // スプライトの描画順
        int order;

        // プラットフォームの配置
        // 配置するプラットフォームの数を初期化
        int platCount = maxPlatGroupSize;
        // 描画順を初期化
        order = 0;
        // 配置位置を初期化
        Vector3 putPlatPosition = Vector3.zero;
        // 配置済のプラットフォームを確保
        Plat putPlat = null;

        // すき間の大きさ
        float gapSize;
        // Each group places platCount - 1 platforms because i starts at 1. The first group places
        // 9 and later groups 1 to 8, since the int Random.Range(2, 10) excludes its upper bound.
        while (putPlatPosition.x < maxLevelSize)
        {
            // The tilt range uses 20 when the current height is below 0 and -20 otherwise. The
            // sorting order rises with each platform, so later ones draw on top.
            for (int i = 1; i < platCount; i++)
            {
                // ランダム生成
                int platIndex = Random.Range(0, plats.Length);

                // 地形作成
                putPlat = Instantiate(plats[platIndex]);

                // 配置位置
                putPlat.transform.position = putPlatPosition;

                // 回転処理を入れた
                putPlat.transform.localEulerAngles = Vector3.forward * Random.Range(0, putPlatPosition.y > 2f ? -20 : putPlatPosition.y < 0f ? 20 : -20);

                // 描画順の変更
                putPlat.inner.GetComponent<SpriteRenderer>().sortingOrder = ++order;

                // プラットフォームを活性化
                putPlat.gameObject.SetActive(true);

                // 配置済のプラットフォームの右端に更新する
                putPlatPosition = putPlat.endpoint.transform.position;

                // Every platform except the last of its group loses its launcher, so the launcher
                // stays only at the edge before the gap.
                if (i < platCount - 1) putPlat.launcher.gameObject.SetActive(false);
            }

            // 次の配置するグループ数を作成
            platCount = Random.Range(2, maxPlatGroupSize);

            // 次の配置するプラットフォームのすき間を作成
            gapSize = Random.Range(minGapSize, maxGapSize);

            // putPlat is the group's last platform; for example, a gap of 1.5 gives a launch
            // strength of 60.
            if (putPlat != null)
            {
                // ジャンパーのパワー更新
                putPlat.launcher.amount = gapSize * 40f;
            }

            // 次のグループとの間にすき間を空ける
            putPlatPosition.x += gapSize;
        }

        // 配置開始位置
        putPlatPosition = Vector3.right * 8f + Vector3.up * 2.2f;

        // 敵グループを作成
        platCount = Random.Range(1, maxEnemyGroupSize);

        // ステージの長さからボス部屋の長さを引いて配置できる位置を作成
        float canPutPosition = maxLevelSize - bossRoomSize;

        // 敵を配置
        while (putPlatPosition.x < canPutPosition)
        {
            // 配置するグループ数が無くなるまで
            for (int i = 1; i < platCount; i++)
            {
                // 遠くと近く交互に配置する
                Gen putGen = Instantiate(enemies[i % 2 == 0 ? 0 : 1]);

                // 配置
                putGen.transform.position = putPlatPosition;

                // 活性化
                putGen.gameObject.SetActive(true);

                // 1マス右に移動
                putPlatPosition += Vector3.right;
            }

            // グループ数をリセット
            platCount = Random.Range(1, maxEnemyGroupSize);

            // 敵グループの間隔をランダムに決める
            putPlatPosition.x += Random.Range(minEnemyGapSize, maxEnemyGapSize);
        }
    }
    private void Start()
    {

    }

    private void Update()
    {

    }
}
