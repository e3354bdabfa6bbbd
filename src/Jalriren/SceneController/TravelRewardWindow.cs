/*
 * Shows what a unit brought back from travel: its return message, its info, an experience gauge
 * and a list of reward items. Initialize fills all of these from the unit and reward data and
 * rebuilds the item list from the serialized row prefab. SetUnitFaceScene adds a copy of a face
 * scene. Dispose destroys the list rows and the face scenes, then the window itself.
 */
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class TravelRewardWindow : WindowBase
    {
        [SerializeField]
        private GameObject _rewardItemListItemPrefab = null;
        [SerializeField]
        private GameObject _unitFaceSceneParentGO = null;
        [SerializeField]
        private GameObject _travelRewardListGO = null;
        [SerializeField]
        private GameObject _mainGO = null;
        [SerializeField]
        private GameObject _balloonGO = null;

        private UnitVO _unitVO;
        private TravelRewardVO _travelRewardVO;

        public TravelRewardWindow()
        {
        }

        public void Initialize(UnitVO unitVO, TravelRewardVO travelRewardVO)
        {
            _unitVO = unitVO;
            _travelRewardVO = travelRewardVO;

            var talkTextGO = _balloonGO.FindDeep("Text", true);
            talkTextGO.GetComponent<Text>().text = _unitVO.messageTravelBack;

            var unitInfoGO = transform.FindDeep("UnitInfo");
            unitInfoGO.GetComponent<UnitInfoGameObject>().SetData(_unitVO, null);

            var expGaugesGO = transform.FindDeep("ExpGauges");
            var expValuesGO = transform.FindDeep("ExpValues");

            var maxExp = _unitVO.next_exp;
            var gainExp = _travelRewardVO.exp;

            // The shown gain is capped so the gauge never passes next_exp. With exp 80, next_exp
            // 100 and a reward of 50, afterExp becomes 100 and gainExp becomes 20.
            var afterExp = _unitVO.exp + gainExp;
            if (afterExp >= maxExp)
            {
                afterExp = maxExp;
                gainExp = maxExp - _unitVO.exp;
            }

            // The two gauges overlap. AfterExpGauge fills to the share after the reward and
            // CurrentExpGauge to the present share, 1.0 and 0.8 in the example above. The float
            // cast keeps the division fractional.
            expGaugesGO.FindDeep("AfterExpGauge").GetComponent<Image>().fillAmount = afterExp / (float)maxExp;
            expGaugesGO.FindDeep("CurrentExpGauge").GetComponent<Image>().fillAmount = _unitVO.exp / (float)maxExp;
            // Together the three texts read as 100(+20)/100 for that example.
            expValuesGO.FindDeep("AfterExpValue").GetComponent<Text>().text = afterExp + "(";
            expValuesGO.FindDeep("GainExpValue").GetComponent<Text>().text = "+" + gainExp;
            expValuesGO.FindDeep("MaxExpValue").GetComponent<Text>().text = ")/" + maxExp;

            // Old rows are cleared first, so calling Initialize again does not stack a second
            // list.
            foreach (Transform item in _travelRewardListGO.transform)
            {
                Destroy(item.gameObject);
            }

            foreach(var item in travelRewardVO.itemVOs)
            {
                // Each reward item gets its own copy of the prefab. It is parented with
                // worldPositionStays false so it keeps its prefab layout inside the list.
                var rewardItem = (Instantiate(_rewardItemListItemPrefab)).transform;
                rewardItem.FindDeep("ItemIcon").GetComponent<ItemIcon>().SetItemIcon(item);
                rewardItem.FindChild("NameText").GetComponent<Text>().text = item.name;
                rewardItem.FindChild("NumValue").GetComponent<Text>().text = "x" + item.num;
                rewardItem.SetParent(_travelRewardListGO.transform, false);
            }
        }

        public void SetUnitFaceScene(GameObject unitFaceSceneGO)
        {
            var unitFaceSceneObj = (GameObject)Instantiate(unitFaceSceneGO);
            var unitFaceScene = unitFaceSceneObj.transform;
            unitFaceScene.SetParent(_unitFaceSceneParentGO.transform, false);
        }

        public void OnClickReturnButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            // Clears both the reward rows and the face-scene copies before the window object is
            // destroyed.
            foreach(Transform item in _travelRewardListGO.transform)
            {
                Destroy(item.gameObject);
            }

            foreach(Transform item in _unitFaceSceneParentGO.transform)
            {
                Destroy(item.gameObject);
            }

            Destroy(gameObject);
        }
    }
}
