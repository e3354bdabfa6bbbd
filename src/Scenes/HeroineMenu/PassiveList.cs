/*
 * Builds a scrollable list of passive statuses, passive abilities and active abilities, with one
 * highlighted row and a detail text. PassiveList.Init destroys old rows, merges the lists, sorts
 * them by level and then code, and creates one ListItem per entry holding its sorted index. It
 * then selects index 0. Tapping a row calls PassiveList.UpdateSelected, which passes the index to
 * every row. The matching row turns its highlight on and sends its data to UpdateDetail; the
 * others turn theirs off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;

namespace Scenes.HeroineMenu
{
    public class ListItem : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
    {
        public Text text;

        public RawImage hilight;

        public GameObject heroineIcon;

        public GameObject shikihimeIcon;

        public GameObject allUnitIcon;

        /// <summary>
        /// Set by each Init method; it stays null on a row never initialised, so taps on such a row
        /// do nothing.
        /// </summary>
        private PassiveList _passiveList;

        /// <summary>
        /// The row's position in the sorted list, compared with the selected index.
        /// </summary>
        private int _indexNum;

        /// <summary>
        /// Each Init method sets only one of these three fields, so on a new row the other two stay
        /// null.
        /// </summary>
        private PassiveAbilityVO _passiveAbilityVO;

        private ActiveAbilityVO _activeAbilityVO;

        private PassiveStatusVO _statusVO;

        public void InitPassiveAbility(PassiveList passiveList, PassiveAbilityVO vo, int i)
        {
            this._passiveList = passiveList;
            this._indexNum = i;
            this._passiveAbilityVO = vo;
            text.text = vo.name;
            heroineIcon.SetActive(false);
            shikihimeIcon.SetActive(false);
            allUnitIcon.SetActive(false);
        }

        public void InitActiveAbility(PassiveList passiveList, ActiveAbilityVO vo, int i)
        {
            this._passiveList = passiveList;
            this._indexNum = i;
            this._activeAbilityVO = vo;
            // A positive level adds a prefix, e.g. level 2 "Guard" shows "Lv.2 > Guard"; level 0
            // or less shows the name alone.
            if (vo.level > 0)
            {
                text.text = "Lv." + vo.level + " > " + vo.name;
            }
            else
            {
                text.text = vo.name;
            }
            heroineIcon.SetActive(false);
            shikihimeIcon.SetActive(false);
            allUnitIcon.SetActive(false);
        }

        public void InitPassiveStatus(PassiveList passiveList, PassiveStatusVO vo, int i)
        {
            this._passiveList = passiveList;
            this._indexNum = i;
            this._statusVO = vo;
            if (vo.level > 0)
            {
                text.text = "Lv." + vo.level + " > " + vo.name;
            }
            else
            {
                text.text = vo.name;
            }
            // unit_type 1 shows the heroine icon, 2 shows the shikihime icon, and any other value
            // shows neither; the all-unit icon is always hidden here.
            if (vo.unit_type == 1)
            {
                heroineIcon.SetActive(true);
                shikihimeIcon.SetActive(false);
            }
            else if (vo.unit_type == 2)
            {
                heroineIcon.SetActive(false);
                shikihimeIcon.SetActive(true);
            }
            else
            {
                heroineIcon.SetActive(false);
                shikihimeIcon.SetActive(false);
            }
            allUnitIcon.SetActive(false);
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (this._passiveList == null) {
                return;
            }
            // The row does not highlight itself; going through the list makes every other row
            // clear its highlight.
            this._passiveList.UpdateSelected(_indexNum);
        }

        public void UpdateSelected(int i)
        {
            if (_indexNum == i)
            {
                hilight.gameObject.SetActive(true);
                // UpdateDetail uses the first non-null of passive ability, status and active
                // ability.
                this._passiveList.UpdateDetail(_passiveAbilityVO, _statusVO, _activeAbilityVO);
            }
            else
            {
                hilight.gameObject.SetActive(false);
            }
        }
    }

    public class PassiveList : MonoBehaviour
    {
        public GameObject itemPrefab;

        public Text passiveDetail;

        public GameObject listContent;

        public Text emptyMessage;

        /// <summary>
        /// Rows in sorted order, so row i has _indexNum i.
        /// </summary>
        private List<ListItem> _itemList;

        /// <summary>
        /// 状態中のヒロインのステータスを表示するリストを初期化する
        /// </summary>
        /// <param name="passiveAbilityVOs">特性能力の値</param>
        /// <param name="passiveStatusVOs">Passive status vos.</param>
        public void Init(List<PassiveAbilityVO> passiveAbilityVOs, List<PassiveStatusVO> passiveStatusVOs, List<ActiveAbilityVO> activeAbilityVOs)
        {
            // Destroy takes effect at the end of the frame, so old rows stay children until then.
            foreach (Transform listItem in this.listContent.transform)
            {
                Destroy(listItem.gameObject);
            }

            // passiveStatusVOs is read without a null check, so callers must pass a list; the
            // other two lists may be null.
            var itemVOLength = passiveStatusVOs.Count;
            itemVOLength += passiveAbilityVOs == null ? 0 : passiveAbilityVOs.Count;
            itemVOLength += activeAbilityVOs == null ? 0 : activeAbilityVOs.Count;
            // With no entries at all, only the empty message is shown and no rows are built.
            if (itemVOLength > 0)
            {
                emptyMessage.gameObject.SetActive(false);
            } 
            else 
            {
                emptyMessage.gameObject.SetActive(true);
                return;
            }
            // Entries are merged statuses first, then passive abilities, then active abilities,
            // before sorting.
            var itemVOs = passiveStatusVOs.Select(x => x as IPassiveAndActiveVO).ToList();
            if (passiveAbilityVOs != null) {
                var list = passiveAbilityVOs.Select(x => x as IPassiveAndActiveVO).ToList();
                itemVOs.AddRange(list);
            }
            if (activeAbilityVOs != null) {
                var list = activeAbilityVOs.Select(x => x as IPassiveAndActiveVO).ToList();
                itemVOs.AddRange(list);
            }
            // Ascending by level, with ties broken by ascending code; e.g. (lv1, code 30), (lv2,
            // code 5), (lv1, code 10) sorts as code 10, code 30, then the lv2 entry.
            itemVOs.Sort((x, y) => {
                var levelX = x.GetLevel();
                var levelY = y.GetLevel();
                if (levelX == levelY) {
                    return x.GetCode() - y.GetCode();
                }
                return levelX - levelY;
            });
            // The Select index is the sorted position, so each row's _indexNum matches its place
            // in _itemList.
            _itemList = itemVOs.Select((vo, i) => {
                return this.CreateItem(vo, i);
            }).ToList();
            if (_itemList == null || _itemList.Count <= 0)
                return;
            // Selecting row 0 highlights the first entry and fills the detail text with it.
            UpdateSelected(0);
            //Adjust scrollview position
            var listScroll = this.FindDeep("Content").GetComponentInParent<ScrollRect>();
            var listContent = this.FindDeep("Content").transform as RectTransform;
            listScroll.StopMovement();
            listContent.anchoredPosition = new Vector2(listContent.anchoredPosition.x, 0);
        }

        private ListItem CreateItem(IPassiveAndActiveVO vo, int i)
        {
            var clone = Instantiate(itemPrefab) as GameObject;
            var item = clone.GetComponent<ListItem>();
            // Rows are initialised by runtime type; a VO of none of the three types gets a row
            // with no owner, so taps on it are ignored.
            if (vo is PassiveAbilityVO) {
                item.InitPassiveAbility(this, vo as PassiveAbilityVO, i);
            } else if (vo is PassiveStatusVO) {
                item.InitPassiveStatus(this, vo as PassiveStatusVO, i);
            } else if (vo is ActiveAbilityVO) {
                item.InitActiveAbility(this, vo as ActiveAbilityVO, i);
            }
            // Passing false keeps the prefab's local layout inside the list content.
            clone.transform.SetParent(listContent.transform, false);
            return item;
        }

        /// <summary>
        /// Same as CreateItem, but for an entry already known to be a status.
        /// </summary>
        private ListItem CreateStatusItem(PassiveStatusVO vo, int i)
        {
            var clone = Instantiate(itemPrefab) as GameObject;
            var item = clone.GetComponent<ListItem>();
            item.InitPassiveStatus(this, vo, i);
            clone.transform.SetParent(listContent.transform, false);
            return item;
        }

        private ListItem CreateAbilityItem(PassiveAbilityVO vo, int i)
        {
            var clone = Instantiate(itemPrefab) as GameObject;
            var item = clone.GetComponent<ListItem>();
            item.InitPassiveAbility(this, vo, i);
            clone.transform.SetParent(listContent.transform, false);
            return item;
        }

        public void UpdateSelected(int i)
        {
            // Null before the first Init that builds rows.
            if (this._itemList == null) {
                return;
            }
            this._itemList.ForEach(item => {
                item.UpdateSelected(i);
            });
        }

        public void UpdateDetail(PassiveAbilityVO passiveAbilityVO, PassiveStatusVO statusVO, ActiveAbilityVO activeAbilityVO)
        {
            if (passiveAbilityVO != null)
            {
                passiveDetail.text = passiveAbilityVO.description;
            }
            else if (statusVO != null)
            {
                passiveDetail.text = statusVO.description;
            }
            else if (activeAbilityVO != null)
            {
                // Only the first line of an active ability's description is shown.
                string[] _desc = activeAbilityVO.description.Split('\n');
                passiveDetail.text = _desc[0];
            }
        }
    }
}
