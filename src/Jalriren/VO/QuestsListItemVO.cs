/*
 * Holds one quest row with equipment textures and tap and receive handlers; for party rows it also
 * holds a reactive countdown and a member's face texture.
 */
using System;

using Jalriren.UI;

using UniRx;
using UnityEngine;
namespace Jalriren.VO
{
    public class QuestsListItemVO
    {
		public QuestVO				questVO;				// クエスト情報
		public EquipmentIconTextures	equipmentIconTextures;	// 装備画像(生成済み)
		public Action<QuestVO> callback = null;
        public Action callbackReceive = null;

        // For Party
        public ReactiveProperty<float>  leftSecFromAPICalled;
        public Texture2D unitFaceTexture;        // パーティメンバーのFace画像

    }
}
