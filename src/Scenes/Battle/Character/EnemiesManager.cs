/*
 * Spawns a quest's enemies and tallies catches. MakeEnemies clears earlier spawns, scatters a
 * random number of each listed enemy over the field and records the counts in AppearEnemyList.
 * RegisterCatchedEnemy accumulates catches per name in CatchedEnemyList. Both end by asking
 * BattleController to refresh its labels, which is how a catch reaches the stage clear check in
 * CheckNormClear.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Definitions;
using UnityEngine;

namespace Scenes.Battle.Character
{
    public class EnemiesManager : MonoBehaviour
    {
        public static EnemiesManager Instance;

        [Header("実際に出現したドリームの数(確認専用。設定はBattleで)")]
        public List<NameAndCount> AppearEnemyList;
        [Header("現在捕まえたドリームの数(確認専用。設定はBattleで)")]
        public List<NameAndCount> CatchedEnemyList;

        public EnemiesManager()
        {
            Instance = this;
        }

        public void MakeEnemies()
        {
            foreach (Transform child in this.transform) {
                Destroy(child.gameObject);
            }
            AppearEnemyList = new List<NameAndCount>();
            foreach (var NAC in BattleController.Instance.Quest.AppearEnemyList)
            {
                // Unity's integer Random.Range excludes the maximum, so a MinCount of 2 and a
                // MaxCount of 5 spawns 2, 3 or 4 enemies.
                var count = Random.Range(NAC.MinCount, NAC.MaxCount);
                var enemy = Definitions.Instance.GetEnemyFromName(NAC.Name);
                var prefab = enemy.ModelPrefab;
                AppearEnemyList.Add(new NameAndCount { Name = NAC.Name , Count = count });
                for (var i = 0; i < count; i++)
                {
                    var size = BattleController.Instance.FieldController.FieldSize;
                    // Positions fall in a square centred on the origin: a FieldSize of 100 gives x
                    // and z between -50 and 50.
                    var position = new Vector3(size * (Random.value - 0.5f), 0, size * (Random.value - 0.5f));
                    var rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
                    var obj = Instantiate(prefab, position, rotation, transform);
                    var enemyScript = obj.GetComponent<Enemy>();
                    enemyScript.EnemyData = enemy;
                }
            }
            BattleController.Instance.UpdateEnemyCountLabel();
        }

        public void RegisterCatchedEnemy(Common.Definitions.Enemy enemy, int count = 1)
        {
            // A catch of an already listed name adds to the first entry with that name, so the
            // list keeps one entry per enemy.
            if (CatchedEnemyList.Select(item => item.Name).Contains(enemy.Name))
            {
                CatchedEnemyList.SkipWhile(item => item.Name != enemy.Name).First().Count += count;
            }
            else
            {
                CatchedEnemyList.Add(new NameAndCount { Name = enemy.Name, Count = count });
            }
            BattleController.Instance.UpdateEnemyCountLabel();
        }

        public bool CheckNormClear()
        {
            return BattleController.Instance.Quest.IsNormClear(CatchedEnemyList);
        }
    }
}
