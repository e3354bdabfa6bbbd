/*
 * Fills one row of the exchange list from an exchange record. Awake caches the icon and number
 * components of the three required-item containers. UpdateContent is called with the record
 * assigned to the cell and writes the reward name, count and icon, the first required item and its
 * count, the exchange limit and the achieved marker. It also rebinds the row button to open the
 * detail scene for that record.
 */
using Jalriren.UI;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.School.Exchange
{

    /// <summary>
    /// The row depends on a Button, and clicking it opens the detail scene.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ExchangeSoulListItem : TableViewCell<ExchangeItemVO>
    {
        ExchangeItemVO _exchangeItemVO;
        public ExchangeItemVO exchangeItemVO { get { return _exchangeItemVO; } }

        ExchangeItemMasterVO _exchangeItemMasterVO;
        public ExchangeItemMasterVO exchangeItemMasterVO { get { return _exchangeItemMasterVO; } }


        [SerializeField]private Button _button;


	    [SerializeField] private GameObject _requireSoulGO1;
	    [SerializeField] private GameObject _requireSoulGO2;
	    [SerializeField] private GameObject _requireSoulGO3;

	    [SerializeField] private ItemIcon _rewardIcon;

        ItemIcon _requireIcon1;
        ItemIcon _requireIcon2;
        ItemIcon _requireIcon3;

        Text _requireNumText1;
        Text _requireNumText2;
        Text _requireNumText3;

        [SerializeField] private GameObject _exclamationGO;

        [SerializeField] private Text _rewardNameText;
	    [SerializeField] private Text _rewardItemNumText;
	    [SerializeField] private Text _limitNumText;


        void Awake()
        {

            // Each container must hold a child RequireItemIcon and, under RequireItemNum, a child
            // Num; they are looked up once so that UpdateContent can write to them directly on
            // every call.
            _requireIcon1 = _requireSoulGO1.FindDeep("RequireItemIcon").GetComponent<ItemIcon>();
            _requireIcon2 = _requireSoulGO2.FindDeep("RequireItemIcon").GetComponent<ItemIcon>();
            _requireIcon3 = _requireSoulGO3.FindDeep("RequireItemIcon").GetComponent<ItemIcon>();

            _requireNumText1 = _requireSoulGO1.FindDeep("RequireItemNum").FindDeep("Num").GetComponent<Text>(); ;
            _requireNumText2 = _requireSoulGO2.FindDeep("RequireItemNum").FindDeep("Num").GetComponent<Text>(); ;
            _requireNumText3 = _requireSoulGO3.FindDeep("RequireItemNum").FindDeep("Num").GetComponent<Text>(); ;

        }

        public override void UpdateContent(ExchangeItemVO vo)
		{
            _exchangeItemVO = vo;
            _exchangeItemMasterVO = vo.exchangeItemMasterVO;

            _rewardNameText.text = _exchangeItemVO.exchange_reward_item_name;

            _rewardItemNumText.text = _exchangeItemMasterVO.reward_item_count.ToString();

            // Slot 1 is shown only when the record has a required item icon path; its count
            // switches to the highlight colour when the player holds fewer than require_count,
            // e.g. 2 held against 5 required.
            if (_exchangeItemVO.exchange_require_item_icon_path != null)
            {
                _requireIcon1.SetItemIcon(_exchangeItemVO.exchange_require_item_icon_path, 0);
                _requireNumText1.text = _exchangeItemMasterVO.require_count.ToString();

                    _requireNumText1.color = Color.black;
                    if (_exchangeItemMasterVO.require_count > _exchangeItemVO.has_require_item_num)
                    {
                    _requireNumText1.color = Utils.ConvertHexToColor(0xFF4E4EFF);
                    }

                    _requireSoulGO1.SetActive(true);
            }
            else
            {
                _requireSoulGO1.SetActive(false);
            }

            _rewardIcon.SetItemIcon(_exchangeItemVO.exchange_reward_item_icon_path, _exchangeItemVO.exchange_reward_item_rarity);

            // A limit of 0 or less is shown as the unlimited label instead of a number.
            if (_exchangeItemVO.exchange_limit_num > 0)
            {
                _limitNumText.text = _exchangeItemVO.exchange_limit_num.ToString();
            }
            else
            {
                _limitNumText.text = "無制限";
            }

            if (_exchangeItemVO.achieved) //交換条件を満たしている場合
            {
                _exclamationGO.SetActive(true);
            }
            else
            {
                _exclamationGO.SetActive(false);
            }

            // Clearing listeners first means a cell that receives a new record does not also open
            // the detail for an earlier one; the lambda reads the field at click time, so it uses
            // the latest record.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                Jalriren.SceneController.ExchangeSoulDetailSceneController.Load(_exchangeItemVO);
            });

        }

	}
}
