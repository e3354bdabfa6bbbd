/*
 * Shows one row of an item pack result, with the item name, a "× count" suffix and a clickable
 * icon. The row keeps the item and its count, so AddCount can grow the total when the same item
 * appears again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.UI;

public class ItemPackResultListItem : MonoBehaviour
{
    [SerializeField] private Text _itemName;
    private GameObject _iconBg;
    private ItemVO _itemVO;
    private int _count;

    public int code { get { return _itemVO.code; } }

    public void Initialize(ItemVO itemVO, int count, Action<ItemVO> OnClickItemIcon)
    {
        _itemVO = itemVO;
        _count = count;
        _iconBg = this.FindDeep("IconBg");
        // The lambda reads the _itemVO field, so a click reports the item this row was given.
        _iconBg.GetComponent<Button>().onClick.AddListener(() => OnClickItemIcon(_itemVO));
        SetData();
    }

    private void SetData()
    {
        var icon = _iconBg.FindDeep("Icon");
        var rarity = _iconBg.FindDeep("RarityIcon");
        var CountText = " × " + this._count;
        _itemName.text = _itemVO.name + CountText;

        _iconBg.GetComponent<ItemIcon>().SetItemIcon(
            _itemVO.icon_path,
            _itemVO.rarity
        );
    }

    /// <summary>
    /// Adds to the running total instead of replacing it, then rewrites the label. For example, × 2
    /// plus 3 shows × 5.
    /// </summary>
    public void AddCount(int count)
    {
        this._count += count;
        var CountText = " × " + this._count;
        _itemName.text = _itemVO.name + CountText;
    }

    public void Dispose()
    {
        // Listeners are removed before the object is destroyed, so the click callback is no longer
        // held.
        _iconBg.GetComponent<Button>().onClick.RemoveAllListeners();
        UnityEngine.Object.Destroy(gameObject);
    }
}
