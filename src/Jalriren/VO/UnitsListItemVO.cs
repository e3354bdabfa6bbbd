/*
 * Holds one unit row with its image, a reactive seconds-left value, and a tap handler.
 */
using System;

using UniRx;
using UnityEngine;
namespace Jalriren.VO
{
    public class UnitsListItemVO
    {
		public UnitVO	unitVO;	    // ユニット情報
		public Texture2D texture;  // ユニット画像
		public ReactiveProperty<float> leftSecFromAPICalled; // API応答を受け取ってから、切断までの残り秒数
        public Action<UnitVO> callback = null;
        
    }
}
