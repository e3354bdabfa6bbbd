/*
 * Builds UI sprites for face icons from textures held by BattleAssets. One method looks up a face
 * texture by its name; the other derives a small monster icon path from a chip path. Both throw
 * when the texture is missing instead of returning null.
 */
using System;
using UnityEngine;
using Jalriren.Battle;
using Jalriren.Core.AssetBundle;
using System.IO;
using Jalriren.Core;

namespace Scenes.ExpeditionMenu.Battle
{
    /// <summary>
    /// FaceIconに使うスプライトを取ってくる
    /// </summary>
    public class FaceIconAsset : MonoBehaviour
    {

        //----------------------------------
        //            Implements
        //----------------------------------

        /// <summary>
        /// 都軸ひめのUnitFace用のスプライト
        /// </summary>
        public Sprite GetShikihimeSprite(string a_face_name)
        {
            Texture2D tex = BattleAssets.Instance.GetAsset<Texture2D>(a_face_name);

            if (tex == null)
            {
                throw new Exception("FaceIcons.GetShikihimeSprite tex == null, face_name:" + a_face_name);
            }

            // Crops the lower-left 128 by 128 pixel area with a bottom-left pivot, so the texture
            // needs at least that size.
            return Sprite.Create(tex, new Rect(0, 0, 128, 128), Vector2.zero);
        }

        /// <summary>
        /// Enemy用のスプライト
        /// </summary>
        public Sprite GetEnemySprite(string chip_path)
        {
            // 拡張子を除いたファイル名だけ取得
            var monsterName = Path.GetFileNameWithoutExtension(chip_path);
            // スモールアイコンのパス
            var assetPath = AssetBundlePaths.monster_small_icon_path + monsterName;

            // For example, a chip_path of units/slime.png gives monsterName slime, which is
            // appended directly to the small icon path.
            var tex = BattleAssets.Instance.GetAsset<Texture2D>(assetPath);
           
            if (tex == null)
            {
                throw new Exception("FaceIcons.GetEnemySprite tex == null, chip_path:" + chip_path);
            }

            return Sprite.Create(tex, new Rect(0, 0, 128, 128), Vector2.zero);
        }
    }
}
