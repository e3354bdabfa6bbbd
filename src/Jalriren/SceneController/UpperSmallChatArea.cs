/*
 * Shows banner lines. Each CreateMessage instantiates a new text under _listParent and tweens it
 * in, and the line shown before it is tweened out, so only the newest is tracked in
 * _dispSmallChatText. A separate object signals connection errors.
 */
using UnityEngine;

namespace Jalriren.SceneController
{
	public class UpperSmallChatArea : MonoBehaviour
	{
		[SerializeField]
		GameObject _upperSmallChatText;

		[SerializeField]
		Transform _listParent;

		[SerializeField]
		GameObject _connectErrorGO;

		UpperSmallChatText _dispSmallChatText;

		public void CreateMessage(Jalriren.VO.MessageVO messageVO)
		{
			var smallChatText = Instantiate(_upperSmallChatText).transform as RectTransform;
			smallChatText.transform.SetParent(_listParent, false);

			UpperSmallChatText dispSmallChatText = smallChatText.GetComponent<UpperSmallChatText>();
			dispSmallChatText.Initialize(messageVO);

			ChangeCurrentDispMessage(dispSmallChatText);
		}

		void ChangeCurrentDispMessage(UpperSmallChatText smallChatText)
		{
			smallChatText.TweenInMessage();

			// Null only for the first message; after that, each new line pushes out the previous
			// one, which then destroys itself.
			if (_dispSmallChatText != null)
			{
				_dispSmallChatText.TweenOutMessage();
			}

			_dispSmallChatText = smallChatText;
		}

		public void SetConnectErrorActive(bool active)
		{
			_connectErrorGO.SetActive(active);
		}
	}
}
