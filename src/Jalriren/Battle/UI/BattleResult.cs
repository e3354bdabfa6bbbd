/*
 * Keeps the callback that closes the battle result screen. SetFinish stores it together with the
 * result VO, and CloseButton calls it only if it is set, so a press before SetFinish does nothing.
 */
using UnityEngine;
using Jalriren.Core;
using System;
using LitJson;
using Jalriren.Battle.UI;
using Jalriren.UI;
using Jalriren.VO;


namespace Jalriren.Battle.UI {
    public class BattleResult : MonoBehaviour
    {
        Action _onFinish;

        BattleResultVO _battleResultVO;


        public void SetFinish(BattleResultVO a_battleResultVO, Action onFinish) {

            _battleResultVO = a_battleResultVO;
            _onFinish = onFinish;
        }



        public void CloseButton() {
            if (_onFinish != null) {
                _onFinish();
            }            
        }
    }

}
