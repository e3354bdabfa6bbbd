/*
 * A variant of the result card that also tints a frame by the unit's job kind. It shows the unit
 * name as stored, replacing the vertical text the base class writes.
 */
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using UniRx;

namespace Scenes.ExpeditionMenu.Result
{
	/// <summary>
	/// クリア演出画面の経験値ゲージを表示するコンポーネント
	/// </summary>
	public class ExpeditionResultUnitsItemCarrier : ExpeditionResultUnitsItem
	{
		[SerializeField]
		private GameObject _frameGO;

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="levelUpResultUnitVO"></param>
		/// <param name="unitPaperTexture"></param>
		public override void Initialize(LevelUpResultUnitVO levelUpResultUnitVO, Texture2D unitPaperTexture = null)
		{
			base.Initialize(levelUpResultUnitVO, unitPaperTexture);

			// フレームの色
			_frameGO.GetComponent<Image>().color = UIConstValues.COLOR_JOB[levelUpResultUnitVO.unitVO.job_kind];
		}

		protected override void SetUnitInfo()
		{
			base.SetUnitInfo();
			// Overwrites the vertical name written by the base call. The base call still sets the
			// job and bonus icons.
			_unitInfoGO.FindDeep("CharNameText", false).GetComponent<Text>().text = levelUpResultUnitVO.unitVO.name;
		}
	}
}
