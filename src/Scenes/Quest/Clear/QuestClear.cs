/*
 * Builds the quest clear screen when it is enabled. For each enemy the quest requires, it adds a
 * row with catches, norm and points, sums the points into the total, and registers first-time
 * catches in the zukan. It then lists the rewards. It shares state with a PlayableDirector through
 * named values: RegisteredEnemyCount and EnemyCount feed the new-entry notice filled by
 * SetNewCatchedDreamNotify. A tap stores Tapped and jumps to the label held in JumpLabel.
 */
using Common;
using Common.Definitions;
using Common.Sound;
using Core;
using ProgrammableTimeline.Core.Extensions;
using Scenes.Battle;
using Scenes.QuestSelect;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Scenes.Quest.Clear
{
    public class QuestClear : MonoBehaviour
    {
        public NumberText EnemyTotal;
        public Transform EnemyList;
        public GameObject EnemyItemPrefab;

        [NonSerialized]
        public List<Enemy> RegisteredEnemies;

        private PlayableDirector playableDirector;
        public PlayableDirector PlayableDirector => playableDirector != null ? playableDirector : playableDirector = GetComponent<PlayableDirector>();

        public NumberText totalNumber;
        public Transform ClearRewards;
        public GameObject ClearRewardsPrefab;
        public Transform DropItem;

        // クリア文字に被さる、記録
        public Image KirokuDreamName;
        public Image KirokuDreamThumnail;

        List<Enemy> registeredZukanList = new List<Enemy>();

        public void OnEnable()
        {
            int total = 0;
            // A fresh list is made on each enable. Rows under EnemyList and ClearRewards are
            // instantiated again each time and are not cleared here.
            RegisteredEnemies = new List<Enemy>();
            foreach (var catchNormEnemy in BattleController.Instance.Quest.EnemyCatchNormList)
            {
                // SkipWhile followed by First returns the first caught entry with the same name.
                // If no caught entry matches, First throws InvalidOperationException.
                var x = (BattleController.Instance.Enemies.CatchedEnemyList.SkipWhile(elm => elm.Name != catchNormEnemy.Name)).First();
                var enemy = Definitions.Instance.GetEnemyFromName(x.Name);
                GameObject enemyItem = Instantiate(EnemyItemPrefab, EnemyList);
                int norm = BattleController.Instance.Quest.GetNormFromEnemy(enemy);
                enemyItem.GetComponent<EnemyItem>().SetItem(enemy, x.Count, norm, enemy.EnemyPoint * x.Count);
                // Points are EnemyPoint times catches; for example, 30 points and 4 catches add
                // 120 to the total.
                total += enemy.EnemyPoint * x.Count;

                // Only enemies not yet registered are recorded, so RegisteredEnemies holds just
                // the new entries, in quest order.
                if (Definitions.Instance.IsRegisteredEnemy(enemy) == false)
                {
                    Definitions.Instance.RegisterEnemyToZukan(enemy, ZukanStatus.Catched);
                    RegisteredEnemies.Add(enemy);
                }
            }

            PlayableDirector.Set("RegisteredEnemyCount", RegisteredEnemies.Count);
            // EnemyCount is reset to 0 here and is read as an index into RegisteredEnemies.
            PlayableDirector.Set("EnemyCount", 0);

            totalNumber.num = total;

            foreach (var reward in BattleController.Instance.Quest.RewardList)
            {
                GameObject go = Instantiate(ClearRewardsPrefab, ClearRewards);
                go.GetComponent<RewardItemController>().SetItem(reward);
            }
        }

        public void SetNewCatchedDreamNotify()
        {
            int currentIndex = (int)PlayableDirector.Get("EnemyCount");
            // Once the index is past the new entries, the previous sprites are left in place.
            if (currentIndex < RegisteredEnemies.Count)
            {
                Enemy enemy = RegisteredEnemies[(int)PlayableDirector.Get("EnemyCount")];
                KirokuDreamName.sprite = enemy.CharacterNameSprite;
                KirokuDreamThumnail.sprite = enemy.IconSprite;
            }
        }

        public void OnScreenTap()
        {
            PlayableDirector.Set("Tapped", true);

            SoundManager.PlaySystemSE(Definitions.Instance.GetSystemSE("Decide").AudioClip);

            PlayableDirector.Jump((string)PlayableDirector.Get("JumpLabel"));
        }

        public void BackToQuestSelectScene()
        {
            BattleController.Instance.BackToQuestSelectScene();
        }
    }
}
