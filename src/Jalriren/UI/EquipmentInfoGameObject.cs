/*
 * Fills one equipment detail panel from an EquipmentVO: name, type, attribute, prices, enchant
 * stars, icon, the owning unit's face and a grid of base, offense and defense stat values. Awake
 * caches the child objects by name, and SetData writes only the parts whose object was found, so a
 * prefab can leave out any of them. A null EquipmentVO shows placeholder text and attribute 0
 * instead of values. CompareDetailStatuses can afterwards recolor the same stat texts against a
 * second piece of equipment.
 */
using UnityEngine;
using Jalriren.Util;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;


namespace Jalriren.UI
{
public class EquipmentInfoGameObject : MonoBehaviour
{
    /// <summary>
    /// The equipment currently shown. SetDetailStatuses and CompareDetailStatuses read it, so it
    /// must be set through SetData or the property before they run.
    /// </summary>
    private EquipmentVO _equipmentVO;
    /// <summary>
    /// Each cached object may be null if the prefab has no child of that name. SetData checks each
    /// one before use, but SetDetailStatuses and CompareDetailStatuses do not check
    /// _detailStatusesGO.
    /// </summary>
    private GameObject _unitFaceIconSimpleGO;
    private GameObject _equipmentIconGO;
    private GameObject _equipmentNameTextGO;
    private GameObject _attributeIconGO;
    private GameObject _typeTextGO;
    private GameObject _enchantStarsGO;
    private GameObject _detailStatusesGO;
    private GameObject _sellPriceGO;
    private GameObject _buyPriceGO;

    /// <summary>
    /// Setting this only stores the value. Nothing on screen changes until SetData or
    /// SetDetailStatuses runs.
    /// </summary>
    public EquipmentVO equipmentVO
    {
        get { return _equipmentVO; }
        set { _equipmentVO = value; }
    }

    void Awake()
    {
        // Looked up by name once here. If a child is renamed in the prefab, its lookup comes back
        // null and SetData skips that part.
        _equipmentIconGO = transform.FindDeep("EquipmentIcon");
        _equipmentNameTextGO = transform.FindDeep("EquipmentNameText");
        _attributeIconGO = transform.FindDeep("AttributeIcon");
        _typeTextGO = transform.FindDeep("TypeText");
        _enchantStarsGO = transform.FindDeep("EnchantStars");
        _detailStatusesGO = transform.FindDeep("DetailStatuses");

        _unitFaceIconSimpleGO = transform.FindDeep("UnitFaceIconSimple");

        _buyPriceGO = transform.FindDeep("BuyPriceValue");
        _sellPriceGO = transform.FindDeep("SellPriceValue");
    }

    public void SetData(EquipmentVO equipmentVO, EquipmentIconTextures equipmentIconTextures = null, Texture2D unitIconTexture = null)
    {
        // Stored first so every step below sees this item, and so do later calls to
        // SetDetailStatuses and CompareDetailStatuses.
        _equipmentVO = equipmentVO;

        // The icon is redrawn only when a texture set is passed. Without one, the icon already on
        // screen is left as it was.
        if (_equipmentIconGO != null && equipmentIconTextures != null)
        {
            _equipmentIconGO.GetComponent<EquipmentIcon>().SetEquipmentIcon(_equipmentVO, equipmentIconTextures);
        }

        if (_equipmentNameTextGO != null)
        {
            // A null item shows a fixed "not equipped" label instead of a name.
            _equipmentNameTextGO.GetComponent<Text>().text = (_equipmentVO == null) ? "装備していません" : _equipmentVO.name;
        }

        if (_attributeIconGO != null)
        {
            if (_equipmentVO != null)
            {
                _attributeIconGO.GetComponent<AttributeIcon>().SetAttributeIcon(equipmentVO.weapon_attribute);
            }
            else
            {
                // An empty slot gets attribute 0.
                _attributeIconGO.GetComponent<AttributeIcon>().SetAttributeIcon(0);
            }
        }

        if (_typeTextGO != null)
        {
            // The long dash is the placeholder this panel uses for every value when no equipment
            // is set.
            _typeTextGO.GetComponent<Text>().text = (_equipmentVO == null) ? "ー" : _equipmentVO.equipment_type_label;
        }

        if (_sellPriceGO != null)
        {
            // Prices are formatted through Utils.ConvertIntegerToCommaString, and the buy price
            // below uses the same rule.
            _sellPriceGO.GetComponent<Text>().text = (_equipmentVO == null) ? "ー" : Utils.ConvertIntegerToCommaString(_equipmentVO.sell_price);
        }

        if (_buyPriceGO != null)
        {
            _buyPriceGO.GetComponent<Text>().text = (_equipmentVO == null) ? "ー" : Utils.ConvertIntegerToCommaString(_equipmentVO.buy_price);
        }

        if (_enchantStarsGO != null)
        {
            // The item is passed even when null, so EnchantStars decides what an empty slot shows.
            _enchantStarsGO.GetComponent<EnchantStars>().InstantiateEnchantStars(_equipmentVO);
        }

        if (_detailStatusesGO != null)
        {
            // Guarded here because SetDetailStatuses itself dereferences _detailStatusesGO without
            // a check.
            SetDetailStatuses();
        }

        // Runs on every call. With no unit texture or no equipment, it hides the face icon's
        // children.
        SetEquippingUnitIcon(_equipmentVO, unitIconTexture);
    }

    /// <summary>
    /// Shows the face of the unit whose id is in equipmentVO.unit_id, found through UnitVO.FindBy.
    /// It hides the face when either argument is null. If no unit matches the id, it returns early
    /// and leaves the children in whatever active state they already had.
    /// </summary>
    public void SetEquippingUnitIcon(EquipmentVO equipmentVO, Texture2D unitIconTexture)
    {
        if (_unitFaceIconSimpleGO == null)
        {
            return;
        }

        var unitFaceIcon = _unitFaceIconSimpleGO.GetComponent<UnitFaceIconNonLongTap>();

        if (unitFaceIcon == null)
        {
            return;
        }

        if (unitIconTexture != null && equipmentVO != null)
        {
            var unitVO = UnitVO.FindBy(equipmentVO.unit_id);

            if (unitVO == null)
            {
                return;
            }

            // 表示
            foreach (Transform child in _unitFaceIconSimpleGO.transform)
            {
                // Visibility is switched on the children, not on _unitFaceIconSimpleGO, so the
                // object holding UnitFaceIconNonLongTap keeps its own active state.
                child.gameObject.SetActive(true);
            }

            unitFaceIcon.Initialize(unitVO, unitIconTexture);
        }
        else
        {
            // 非表示
            foreach (Transform child in _unitFaceIconSimpleGO.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same show-or-hide rule as the EquipmentVO overload, for callers that already hold the unit.
    /// No lookup is done, so once both arguments are non-null the face is always shown.
    /// </summary>
    public void SetEquippingUnitIcon(UnitVO unitVO, Texture2D unitIconTexture)
    {
        if (_unitFaceIconSimpleGO == null)
        {
            return;
        }

        var unitFaceIcon = _unitFaceIconSimpleGO.GetComponent<UnitFaceIconNonLongTap>();

        if (unitFaceIcon == null)
        {
            return;
        }

        if (unitIconTexture != null && unitVO != null)
        {
            // 表示
            foreach (Transform child in _unitFaceIconSimpleGO.transform)
            {
                child.gameObject.SetActive(true);
            }

            unitFaceIcon.Initialize(unitVO, unitIconTexture);
        }
        else
        {
            // 非表示
            foreach (Transform child in _unitFaceIconSimpleGO.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Writes every stat text from equipmentVO, or the dash placeholder for each one when it is
    /// null. _detailStatusesGO must be set and must hold BaseStatuses, OffenseStatuses and
    /// DefenseStatuses, each with a MainValues child containing the named value texts. A missing
    /// MainValues or value text makes this throw partway through.
    /// </summary>
    public void SetDetailStatuses()
    {
        var baseStatuses = _detailStatusesGO.FindDeep("BaseStatuses");
        var offenseStatuses = _detailStatusesGO.FindDeep("OffenseStatuses");
        var defenseStatuses = _detailStatusesGO.FindDeep("DefenseStatuses");

        var baseStatusTra = baseStatuses.FindDeep("MainValues").transform;
        var offenseStatusTra = offenseStatuses.FindDeep("MainValues").transform;
        var defenseStatusTra = defenseStatuses.FindDeep("MainValues").transform;

        baseStatusTra.FindChild("HpValue").GetComponent<Text>().text           = (equipmentVO == null) ? "ー" : equipmentVO.hp.ToString();
        baseStatusTra.FindChild("MpValue").GetComponent<Text>().text           = (equipmentVO == null) ? "ー" : equipmentVO.mp.ToString();
        baseStatusTra.FindChild("StrengthValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.strength.ToString();
        baseStatusTra.FindChild("IntellectValue").GetComponent<Text>().text    = (equipmentVO == null) ? "ー" : equipmentVO.intellect.ToString();
        baseStatusTra.FindChild("AgilityValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.agility.ToString();
        baseStatusTra.FindChild("DexterityValue").GetComponent<Text>().text    = (equipmentVO == null) ? "ー" : equipmentVO.dexterity.ToString();
        baseStatusTra.FindChild("MindValue").GetComponent<Text>().text         = (equipmentVO == null) ? "ー" : equipmentVO.mind.ToString();

        // Each offense label reads a fixed numbered offense_attr field. The defense block below
        // and CompareDetailStatuses use the same label-to-number pairing, so changing it in one
        // place means changing it in all three.
        offenseStatusTra.FindChild("StrikeValue").GetComponent<Text>().text    = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr1.ToString();
        offenseStatusTra.FindChild("SlashValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr2.ToString();
        offenseStatusTra.FindChild("StubValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr3.ToString();
        offenseStatusTra.FindChild("FireValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr10.ToString();
        offenseStatusTra.FindChild("WaterValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr11.ToString();
        offenseStatusTra.FindChild("WindValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr12.ToString();
        offenseStatusTra.FindChild("HolyValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr20.ToString();
        offenseStatusTra.FindChild("CurseValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.offense_attr21.ToString();

        defenseStatusTra.FindChild("StrikeValue").GetComponent<Text>().text    = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr1.ToString();
        defenseStatusTra.FindChild("SlashValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr2.ToString();
        defenseStatusTra.FindChild("StubValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr3.ToString();
        defenseStatusTra.FindChild("FireValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr10.ToString();
        defenseStatusTra.FindChild("WaterValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr11.ToString();
        defenseStatusTra.FindChild("WindValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr12.ToString();
        defenseStatusTra.FindChild("HolyValue").GetComponent<Text>().text      = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr20.ToString();
        defenseStatusTra.FindChild("CurseValue").GetComponent<Text>().text     = (equipmentVO == null) ? "ー" : equipmentVO.defense_attr21.ToString();
    }

    // 性能値比較色設定
    public void CompareDetailStatuses(EquipmentVO compareEquipmentVO)
    {
        // Does nothing when either item is missing, which leaves colors from any earlier
        // comparison in place.
        if (_equipmentVO == null || compareEquipmentVO == null)
        {
            return;
        }

        // Finds the same three MainValues groups as SetDetailStatuses. If the label-to-field pairs
        // below differ from the ones there, a text would be colored by a different stat than the
        // one it shows.
        var baseStatuses    = _detailStatusesGO.FindDeep("BaseStatuses");
        var offenseStatuses = _detailStatusesGO.FindDeep("OffenseStatuses");
        var defenseStatuses = _detailStatusesGO.FindDeep("DefenseStatuses");

        var baseStatusTra    = baseStatuses.FindDeep("MainValues").transform;
        var offenseStatusTra = offenseStatuses.FindDeep("MainValues").transform;
        var defenseStatusTra = defenseStatuses.FindDeep("MainValues").transform;

        // Example: this item's hp of 120 against a compared hp of 100 takes the higher branch in
        // SetValueColor.
        SetValueColor(baseStatusTra.FindChild("HpValue"), _equipmentVO.hp, compareEquipmentVO.hp);
        SetValueColor(baseStatusTra.FindChild("MpValue"), _equipmentVO.mp, compareEquipmentVO.mp);
        SetValueColor(baseStatusTra.FindChild("StrengthValue"), _equipmentVO.strength, compareEquipmentVO.strength);
        SetValueColor(baseStatusTra.FindChild("IntellectValue"), _equipmentVO.intellect, compareEquipmentVO.intellect);
        SetValueColor(baseStatusTra.FindChild("AgilityValue"), _equipmentVO.agility, compareEquipmentVO.agility);
        SetValueColor(baseStatusTra.FindChild("DexterityValue"), _equipmentVO.dexterity, compareEquipmentVO.dexterity);
        SetValueColor(baseStatusTra.FindChild("MindValue"), _equipmentVO.mind, compareEquipmentVO.mind);

        SetValueColor(offenseStatusTra.FindChild("StrikeValue"), _equipmentVO.offense_attr1, compareEquipmentVO.offense_attr1);
        SetValueColor(offenseStatusTra.FindChild("SlashValue"), _equipmentVO.offense_attr2, compareEquipmentVO.offense_attr2);
        SetValueColor(offenseStatusTra.FindChild("StubValue"), _equipmentVO.offense_attr3, compareEquipmentVO.offense_attr3);
        SetValueColor(offenseStatusTra.FindChild("FireValue"), _equipmentVO.offense_attr10, compareEquipmentVO.offense_attr10);
        SetValueColor(offenseStatusTra.FindChild("WaterValue"), _equipmentVO.offense_attr11, compareEquipmentVO.offense_attr11);
        SetValueColor(offenseStatusTra.FindChild("WindValue"), _equipmentVO.offense_attr12, compareEquipmentVO.offense_attr12);
        SetValueColor(offenseStatusTra.FindChild("HolyValue"), _equipmentVO.offense_attr20, compareEquipmentVO.offense_attr20);
        SetValueColor(offenseStatusTra.FindChild("CurseValue"), _equipmentVO.offense_attr21, compareEquipmentVO.offense_attr21);

        SetValueColor(defenseStatusTra.FindChild("StrikeValue"), _equipmentVO.defense_attr1, compareEquipmentVO.defense_attr1);
        SetValueColor(defenseStatusTra.FindChild("SlashValue"), _equipmentVO.defense_attr2, compareEquipmentVO.defense_attr2);
        SetValueColor(defenseStatusTra.FindChild("StubValue"), _equipmentVO.defense_attr3, compareEquipmentVO.defense_attr3);
        SetValueColor(defenseStatusTra.FindChild("FireValue"), _equipmentVO.defense_attr10, compareEquipmentVO.defense_attr10);
        SetValueColor(defenseStatusTra.FindChild("WaterValue"), _equipmentVO.defense_attr11, compareEquipmentVO.defense_attr11);
        SetValueColor(defenseStatusTra.FindChild("WindValue"), _equipmentVO.defense_attr12, compareEquipmentVO.defense_attr12);
        SetValueColor(defenseStatusTra.FindChild("HolyValue"), _equipmentVO.defense_attr20, compareEquipmentVO.defense_attr20);
        SetValueColor(defenseStatusTra.FindChild("CurseValue"), _equipmentVO.defense_attr21, compareEquipmentVO.defense_attr21);
    }

    /// <summary>
    /// Colors one value text by comparing status with compareStatus. Higher and lower each get
    /// their own color and turn on the optional BlinkGraphic; equal resets the text to white and
    /// turns the blink off. The Text component is required, since its color is set without a null
    /// check.
    /// </summary>
    public void SetValueColor(Transform tra, int status, int compareStatus)
    {
        var text = tra.GetComponent<Text>();
        var blink = tra.GetComponent<BlinkGraphic>();

        if (status > compareStatus)
        {
            text.color = Utils.ConvertHexToColor(0x38ff41ff);
            if (blink != null)
            {
                blink.enabled = true;
                // The blink is enabled and then initialized on every comparison, whether or not it
                // was already running.
                blink.Initialize();
            }
        }
        else if (status < compareStatus)
        {
            text.color = Utils.ConvertHexToColor(0xff414eff);
            if (blink != null)
            {
                blink.enabled = true;
                blink.Initialize();
            }
        }
        else
        {
            // Equal values, including 0 against 0, count as unchanged.
            text.color = Color.white;
            if (blink != null)
            {
                blink.enabled = false;
            }
        }
    }
}

} // UI namespace
