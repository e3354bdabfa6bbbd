namespace Jalriren.SceneController
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Jalriren.UI;
    using Jalriren.VO;
    using Jalriren.Core;
    using Jalriren.Sound;
    using Scenes.ExpeditionMenu.Result;
    using UniRx;
	

    /// <summary>
    /// Experience result variant that notes which unit id was in each party slot when sent out.
    /// </summary>
    public class ExpeditionResultExpCarrierSceneController : ExpeditionResultExpSceneController
    {
        /// <summary>
        /// Marks a party slot that holds no unit.
        /// </summary>
        const int INVALID_UNITID = 0;

        [SerializeField]
        protected GameObject _helperTagGO;
        [SerializeField]
        protected GameObject _unitframeGO;
        [SerializeField]
        GameObject _partyUnit3GO;

        /// <summary>
        /// Flat per-slot unit ids: index = party index × 4 + slot index.
        /// </summary>
        int[] _refUnitIds;

        public override string sceneName{
            get{
                return "ExpeditionResultExpCarrier";
            }
        }

        public void Initialize(ExpeditionResultVO expeditionResultVO)
        {
            // -1 keeps the base controller in its solo mode.
            Initialize(expeditionResultVO, -1);

            _refUnitIds = new int[_partyUnitGOs.Length];
            for(int i = 0; i<_refUnitIds.Length; i++)
            {
                _refUnitIds[i] = INVALID_UNITID;
            }

            foreach(var item in App.core.originPartyVO){
                foreach( Dictionary<string,int> p in item.unit_info){
                    if(p.ContainsKey("unit_index") && p.ContainsKey("unit_id")){
                        int partyIndex = p["unit_index"];
                        // Only slots 0 to 3 are kept so a party's entries stay inside its four
                        // entries of the flat array.
                        if(partyIndex > 3 ) continue;
                        // For example party 1, slot 2 is stored at 1 × 4 + 2 = 6.
                        _refUnitIds[item.index * 4 + partyIndex ] = p["unit_id"];
                    }
                }
            }
        }

        /// <summary>
        /// Only plays the level-up sound; the message is not shown.
        /// </summary>
        public override void OnLevelUpCallBack(string msg)
        {
            levelUpSE.PlaySE ();
        }

        public void BuildLoadAsseBundleNameList(ExpeditionResultVO expeditionResultVO)
        {
            // The papers too: the inherited SetPartyUnitInfo shows each result unit on its paper.
            foreach(var vo in expeditionResultVO.levelUpResultUnitVOs){
                loadAssetBundleNameList.Add (vo.unitVO.face_icon_image_path);
                loadAssetBundleNameList.Add (vo.unitVO.face_paper_image_path);
            }

            // Face icons and papers of units not owned by the player are loaded too, since they
            // also appear in the party list and the inherited SetPartyUnitInfo shows the rental's paper.
            var friendUnitVO = App.core.fieldPartyUnitVOs.Where(unitVO => !unitVO.isOwn);
            friendUnitVO.ForEach(unitVO => {
                loadAssetBundleNameList.Add(unitVO.face_icon_image_path);
                loadAssetBundleNameList.Add(unitVO.face_paper_image_path);
            });
        }
    }
}
