/*
 * Shows a summary of received friend gacha points. Initialize writes the counts with the suffix 回
 * and the points with P, showing the added points as the sum of those from friends and those from
 * others. OK closes the window and then runs the stored callback, while Summon closes it and opens
 * the summon introduction scene without the callback. Dispose destroys the window's GameObject
 * after the base cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.VO;
using Jalriren.SceneController;

namespace Jalriren.SceneController {
  public class FriendGachaPointWindow : WindowBase {
    [SerializeField]
    private Text _friendCountText;
    [SerializeField]
    private Text _othersCountText;
    [SerializeField]
    private Text _addPointText;
    [SerializeField]
    private Text _pointText;
    [SerializeField]
    private Text _gacha_countText;
    [SerializeField]
    private Button _summonButton;
    [SerializeField]
    private Button _okButton;

    private Action _callback;

    public void Initialize (RceivedFriendGachaPointVO rceivedFriendGachaPointVO, Action callback) {
      _friendCountText.text = rceivedFriendGachaPointVO.friend_count.ToString() + "回";
      _othersCountText.text = rceivedFriendGachaPointVO.others_count.ToString() + "回";
      _addPointText.text =
        (rceivedFriendGachaPointVO.add_point_from_friend + rceivedFriendGachaPointVO.add_point_from_others).ToString() + "P";
      _pointText.text = rceivedFriendGachaPointVO.point.ToString() + "P";
      _gacha_countText.text = rceivedFriendGachaPointVO.gacha_count.ToString() + "回";
      _callback = callback;
    }

    public void OnClickOkButton () {
      AnimationClose();
      if (_callback != null) {
        _callback();
      }
    }

    public void OnClickSummonButton () {
      AnimationClose ();
      SummonIntroductionSceneController.Load ();
    }

    override protected void Dispose () {
      base.Dispose();
      Destroy(gameObject);
    }
  }
}
