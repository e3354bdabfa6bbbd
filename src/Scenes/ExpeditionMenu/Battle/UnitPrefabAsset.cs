/*
 * Instantiates battle unit prefabs and returns the script that controls each one. Player and own
 * units get a new script added to the prefab's unitGO child, while enemy units use the script
 * already on the prefab root. Each builder activates the instance before initializing it and
 * leaves the parent unset. The skill word is the exception: it is parented and then hidden.
 */
using UnityEngine;
using Jalriren.Battle.Unit;
using Jalriren.VO;
using Jalriren.Battle.UI;
using Jalriren.Battle;
using Jalriren.Core;

namespace Scenes.ExpeditionMenu.Battle
{
    public class UnitPrefabAsset : MonoBehaviour
    {

        //----------------------------------
        //            Field
        //----------------------------------

        public GameObject prefabBattleUnit;         // Player Unit                        
        public GameObject prefabEnemyBattleUnit;    // Enemy Unit
        public GameObject prefabLargeEnemyBattleUnit;    // LargeEnemy Unit
        public GameObject prefabBattleSkillWord;    // スキル発動時Wordイメージ

        public Texture kazari;

        //----------------------------------
        //            Method
        //----------------------------------

        /// <summary>
        /// PlayerBattleUnitを生成
        /// </summary>
        public PlayerBattleUnit BuildPlayerBattleUnit(BattleUnitManager a_battleUnitManager, UnitVO a_unitVO)
        {
            var battleUnit = GameObject.Instantiate(prefabBattleUnit);
            battleUnit.SetActive(true);

            // The BattleUnit component on the root supplies unitGO, the child that receives the
            // player script; Initialize still gets the root object.
            var unit = battleUnit.GetComponent<BattleUnit>();
            var unitGO = unit.unitGO;
            var script = unitGO.AddComponent<PlayerBattleUnit>();
            script.Initialize(a_battleUnitManager, battleUnit, a_unitVO);
            return script;
        }

        /// <summary>
        /// OwnBattleUnitを生成
        /// </summary>
        public OwnBattleUnit BuildOwnBattleUnit(BattleUnitManager a_battleUnitManager, UnitVO a_unitVO)
        {
            var battleUnit = GameObject.Instantiate(prefabBattleUnit);
            battleUnit.SetActive(true);

            var unit = battleUnit.GetComponent<BattleUnit>();
            var unitGO = unit.unitGO;
            var script = unitGO.AddComponent<OwnBattleUnit>();

            // Reads the current battle from App.core, so a battle must already be set up. Only
            // raid battles add the decoration effect, built from the kazari texture.
            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                OwnPartyEffect effect = unitGO.AddComponent<OwnPartyEffect>();
                effect.Init(kazari);
            }
            
            script.Initialize(a_battleUnitManager, battleUnit, a_unitVO);
            return script;
        }

        /// <summary>
        /// EnemyBattleUnitを生成
        /// </summary>
        public EnemyBattleUnit BuildEnemyBattleUnit(BattleUnitManager a_battleUnitManager, EnemyUnitVO a_enemyUnitVO, bool bigGauge)
        {
            // Any size other than exactly lowercase l, including null, selects the regular prefab.
            var prefabUnit = (a_enemyUnitVO.size != "l") ? prefabEnemyBattleUnit : prefabLargeEnemyBattleUnit;
            var battleUnit = GameObject.Instantiate(prefabUnit);
            battleUnit.SetActive(true);

            //ボスバトルの時HPをOFF
            if (bigGauge)
            {
                // Only this instance loses its Canvas; the prefab itself is untouched.
                battleUnit.FindDeep("Canvas", false).gameObject.SetActive(false);
            }

            var script = battleUnit.GetComponent<EnemyBattleUnit>();
            script.Initialize(a_battleUnitManager, a_enemyUnitVO);

            // The billboard is added after Initialize, so it is not present while Initialize runs.
            battleUnit.AddComponent<CameraBillboard>();
            return script;
        }


        /// <summary>
        /// スキルの口上を
        /// </summary>
        public BattleSkillWord BuildBattleSkillWord(Transform parentTransform)
        {
            var battleSkillWord = GameObject.Instantiate(prefabBattleSkillWord);
            battleSkillWord.SetActive(true);
            var script = battleSkillWord.GetComponent<BattleSkillWord>();
            battleSkillWord.transform.SetParent(parentTransform, false);
            // Activating before hiding lets its components run Awake and OnEnable even if the
            // prefab is stored inactive. The word is returned hidden for the caller to show later.
            battleSkillWord.SetActive(false);
            return script;
        }

    }
}
