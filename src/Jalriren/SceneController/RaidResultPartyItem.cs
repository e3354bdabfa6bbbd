/*
 * Fills one party row of a raid result screen, using one slot GameObject per unit.
 * SetPartyUnitDate stores the result and rankings, then passes each filled slot to SetUnitData.
 * SetUnitData sets the unit info and long-tap hook and reads the take, give and heal maps. GetRank
 * looks up the unit's position in each category, and SetScore and SetRankIcons apply the text
 * colour and medal icons.
 */
namespace Jalriren.SceneController
{
    using System;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;
    using UnityEngine.UI;
    using VO;

    public class RaidResultPartyItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _unitGO = null;

        [SerializeField]
        private GameObject[] _notApplicableGO = null;

        private ExpeditionResultVO _expeditionResultVO;

        private Action _longTapCallBack;

        /// <summary>
        /// Holds three lists indexed by kind 0, 1 and 2, matching take, give and heal. Each list
        /// gives unit ids in rank order.
        /// </summary>
        private List<List<int>> _rankings;

        public void SetPartyUnitDate(List<UnitVO> unitVOs, Dictionary<string, Texture2D> textures, ExpeditionResultVO expeditionResultVO, List<List<int>> rankings, Action<UnitVO> longTapCallBack)
        {
            _expeditionResultVO = expeditionResultVO;
            _rankings = rankings;

            // Slots past the end of unitVOs, or holding a null unit, are hidden, so 5 slots with 3
            // units hide the last two. textures must hold every shown unit's face icon path, or
            // the dictionary indexer throws.
            for (var i = 0; i < _unitGO.Length; i++)
            {
                if (i < unitVOs.Count && unitVOs[i] != null)
                {
                    _unitGO[i].SetActive(true);
                    SetUnitData(_unitGO[i], unitVOs[i], textures[unitVOs[i].face_icon_image_path], longTapCallBack);
                }
                else
                {
                    _unitGO[i].SetActive(false);
                }
            }
        }

        private void SetUnitData(GameObject go, UnitVO unitVO, Texture2D texture, Action<UnitVO> callback)
        {
            go.FindDeep("UnitInfo").GetComponent<UnitInfoGameObject>().SetData(unitVO, texture);

            go.FindDeep("UnitFaceIconSimple").GetComponent<LongTap>().onLongTap = () =>
            {
                callback(unitVO);
            };

            // A missing map or a missing unit id leaves the score at 0. TryGetValue also writes 0
            // when the key is absent.
            int[] scores = new int[3] { 0, 0, 0 };
            if (_expeditionResultVO.take != null) _expeditionResultVO.take.TryGetValue(unitVO.id, out scores[0]);
            if (_expeditionResultVO.give != null) _expeditionResultVO.give.TryGetValue(unitVO.id, out scores[1]);
            if (_expeditionResultVO.heal != null) _expeditionResultVO.heal.TryGetValue(unitVO.id, out scores[2]);

            // Attack, Defence and Heal use indexes 0, 1 and 2, so each score lines up with the
            // ranking list of the same kind.
            SetScore(go.FindDeep("Attack"), scores[0], GetRank(unitVO.id, 0));
            SetScore(go.FindDeep("Defence"), scores[1], GetRank(unitVO.id, 1));
            SetScore(go.FindDeep("Heal"), scores[2], GetRank(unitVO.id, 2));
        }

        /// <summary>
        /// 順位取得
        /// データのリストに含まれていない場合は、0（圏外）
        /// </summary>
        /// <returns>The rank.</returns>
        /// <param name="id">unitId.</param>
        /// <param name="kind">(0, 1, 2)</param>
        private int GetRank(int id, int kind)
        {
            // Gives a 1-based position: with ranking [12, 7, 30], id 7 gets rank 2. A null list or
            // an absent id gives 0. _rankings needs at least kind + 1 entries.
            List<int> ranking = _rankings[kind];
            if (ranking != null && ranking.Contains(id)) return ranking.IndexOf(id) + 1;
            return 0;
        }

        private void SetScore(GameObject go, int score, int rank)
        {
            var text = go.FindDeep("Value").GetComponent<Text>();
            text.text = score.ToString();

            // Only first place is tinted yellow; every other rank, including 0, resets to white.
            if (rank == 1)
            {
                text.color = new Color(1f, 1f, 0f);
            }
            else
            {
                text.color = Color.white;
            }

            SetRankIcons(go, rank);
        }

        private void SetRankIcons(GameObject go, int rank)
        {
            var first = go.FindDeep("First");
            var second = go.FindDeep("Second");
            var third = go.FindDeep("Third");

            // Ranks 1 to 3 show exactly one medal. Rank 0, or anything above 3, hides all three.
            switch (rank)
            {
                case 1:
                    first.SetActive(true);
                    second.SetActive(false);
                    third.SetActive(false);
                    break;
                case 2:
                    first.SetActive(false);
                    second.SetActive(true);
                    third.SetActive(false);
                    break;
                case 3:
                    first.SetActive(false);
                    second.SetActive(false);
                    third.SetActive(true);
                    break;
                default:
                    first.SetActive(false);
                    second.SetActive(false);
                    third.SetActive(false);
                    break;
            }
        }
    }
}
