/*
 * Fills one chat list row from a MessageVO: content, sender name, time, face icon texture, and a
 * frame colour looked up in UIConstValues.COLOR_JOB by support_unit_job_kind.
 */
using Jalriren.UI;
using Jalriren.UI.ListItem;

using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class MessageListItem : ListItemBase
	{
		[SerializeField]
		Text _contentText;

		[SerializeField]
		Text _playerName;

		[SerializeField]
		Text _timeText;

		[SerializeField]
		Image _supportUnitJobKindFrame;

		[SerializeField]
		RawImage _supportUnitImage;

		//初期化
		public void Initialize(global::Jalriren.VO.MessageVO messageVO)
		{
			_contentText.text = messageVO.content;
			_playerName.text = messageVO.player_name;
			_timeText.text = messageVO.time;
			_supportUnitImage.texture = messageVO.support_unit_face_icon_textures;
			_supportUnitJobKindFrame.color = Jalriren.UI.UIConstValues.COLOR_JOB[messageVO.support_unit_job_kind];
		}
	}
}
