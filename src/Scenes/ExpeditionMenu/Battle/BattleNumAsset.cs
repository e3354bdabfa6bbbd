using UnityEngine;

namespace Scenes.ExpeditionMenu.Battle
{
    /// <summary>
    /// カンストダメージの画像
    /// </summary>
    public class BattleNumAsset : MonoBehaviour
    {

        /// <summary>
        /// 0から9までのダメージの画像
        /// </summary>
        public Sprite[] dm;

        /// <summary>
        /// 0から9までの味方以外のダメージの画像
        /// </summary>
        public Sprite[] o_dm;

        /// <summary>
        /// 0から9までのクリティカルダメージの画像
        /// </summary>
        public Sprite[] cdm;

        /// <summary>
        /// 0から9までの味方以外のクリティカルダメージの画像
        /// </summary>
        public Sprite[] o_cdm;

        /// <summary>
        /// 0から9までのヘイト量の画像
        /// </summary>
        public Sprite[] hl;

        /// <summary>
        /// 0から9までのヘイト量の背景がついた画像
        /// </summary>
        public Sprite[] hl_mp;

        /// <summary>
        /// 0から9までの特殊攻撃ポイントの画像
        /// </summary>
        public Sprite[] o_po;

        /// <summary>
        /// 二回攻撃の画像
        /// </summary>
        public Sprite doubleAttack;

        /// <summary>
        /// 味方以外の二回攻撃の画像
        /// </summary>
        public Sprite otherDoubleAttack;

        /// <summary>
        /// 二回攻撃時の背景の画像
        /// </summary>
        public Sprite doubleAttackBg;

        /// <summary>
        /// 味方以外の二回攻撃時の背景の画像
        /// </summary>
        public Sprite otherDoubleAttackBg;

        /// <summary>
        /// クリティカル時の背景の画像
        /// </summary>
        public Sprite criticalBg;

        /// <summary>
        /// 味方以外のクリティカル時の背景の画像
        /// </summary>
        public Sprite otherCriticalBg;

        /// <summary>
        /// Index 0 to 9 of each digit array is the sprite for that digit, so each array needs
        /// exactly ten entries.
        /// </summary>
        public Sprite criticalParticle;

    }
}
