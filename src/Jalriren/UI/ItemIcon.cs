/*
 * Draws an item icon in three layers: the item image on a child named Icon, a rarity background on
 * this object's RawImage, and a rarity badge on a child named RarityIcon. Every public setter
 * funnels into SetIcon. SetIcon takes the rarity textures from App.Instance.itemIconManager and
 * asks the same manager to load the item image by asset bundle name.
 */
using UnityEngine;
using Jalriren.Core.AssetBundle;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;


namespace Jalriren.UI
{
/// <summary>
/// 汎用アイテムアイコン
/// </summary>
public class ItemIcon : MonoBehaviour
{
    public void SetItemIcon(ItemVO itemVO)
    {
        if (itemVO != null)
        {
            SetIcon(itemVO.icon_path, itemVO.rarity);
        }
        else
        {
            // A missing item still draws the rarity 0 background and badge; only the Icon layer is
            // hidden.
            SetIcon(null, 0);
        }
    }

    public void SetItemIcon(string iconName = null, int rarity = 0)
    {
        SetIcon(iconName, rarity);
    }

    public void SetEquipmentIcon(string iconName, int rarity)
    {
        SetIcon(iconName, rarity);
    }

    public void SetIcon(string path = null, int rarity = 0)
    {
        var manager = App.Instance.itemIconManager;

        var iconGo = transform.FindDeep("Icon");

        if (iconGo != null)
        {
            var iconRawImg = iconGo.GetComponent<RawImage>();
            if (iconRawImg != null)
            {
                // A null path hides the image instead of loading anything.
                if (path != null)
                {
                    iconRawImg.enabled = true;

                    SetItemIconAsync(iconRawImg, path);
                }
                else
                {
                    iconRawImg.enabled = false;
                }
            }
        }

        var backRaw = this.GetComponent<RawImage>();

        if (backRaw != null)
        {
            backRaw.enabled = true;
            // Background and badge are enabled on every call, whether or not there is a path.
            backRaw.texture = manager.GetRarityBackTexture(rarity);
        }

        var rarityIconGo = transform.FindDeep("RarityIcon");

        if (rarityIconGo != null)
        {
            var rarityIconRaw = rarityIconGo.GetComponent<RawImage>();
            if (rarityIconRaw != null)
            {
                rarityIconRaw.enabled = true;
                rarityIconRaw.texture = manager.GetRarityIconTexture(rarity);
            }
        }
    }

    /// <summary>
    /// Derives the bundle name from the icon path: "/assets/belongings/weapon_1.png" becomes
    /// item_icon_path + "weapon_1". Replace removes every occurrence of each substring, not only a
    /// leading prefix or trailing suffix.
    /// </summary>
    void SetItemIconAsync(RawImage icon, string icon_path)
    {
        // アセットバンドル名作成
        var bundleName = AssetBundlePaths.item_icon_path
            + icon_path.Replace("/assets/belongings/", string.Empty)
            .Replace(".png", string.Empty);

        // アイテムアイコンのマネージャーに切り出して実行する
        App.Instance.itemIconManager.SetItemIcon(icon, bundleName);
    }
}

} // UI
