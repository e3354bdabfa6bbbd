/*
 * Maps equipment icon paths, rarity backgrounds and rarity badges to textures taken from sprites
 * assigned in the Inspector. Awake builds one dictionary and two arrays from those sprites, and
 * the three getters only read them, so none of the getters may be called before Awake has run.
 * Icon lookup is keyed by the full path strings declared as constants here. Both rarity lookups
 * return a fallback texture instead of throwing when the rarity is out of range.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Jalriren.UI
{
public class EquipmentIconTextures : MonoBehaviour
{
    /// <summary>
    /// Keyed by the ICON_PATH_* strings, filled once in Awake and read only by GetIconTexture.
    /// </summary>
    private Dictionary<string, Texture2D> _dict;
    /// <summary>
    /// Indexed directly by rarity. Slots 0 and 1 both hold the common background, so rarity 0
    /// (which ItemIcon passes for no item) and rarity 1 look the same.
    /// </summary>
    private Texture2D[] _bgArray;
    /// <summary>
    /// Indexed by rarity minus one, so it has no slot for rarity 0.
    /// </summary>
    private Texture2D[] _rarityIconArray;

    /// <summary>
    /// Lookup is an exact dictionary match, so callers must pass the whole string, this prefix and
    /// the .png suffix included.
    /// </summary>
    private const string prefix = "/assets/belongings/";
    public const string ICON_PATH_WEAPON_1 = prefix + "weapon_1.png";
    public const string ICON_PATH_WEAPON_2 = prefix + "weapon_2.png";
    public const string ICON_PATH_WEAPON_3 = prefix + "weapon_3.png";
    public const string ICON_PATH_WEAPON_4 = prefix + "weapon_4.png";
    public const string ICON_PATH_WEAPON_5 = prefix + "weapon_5.png";
    public const string ICON_PATH_ARMOR_SHIELD_1 = prefix + "armor_shield_1.png";
    public const string ICON_PATH_ARMOR_SHIELD_2 = prefix + "armor_shield_2.png";
    public const string ICON_PATH_ARMOR_UPPER_1 = prefix + "armor_upper_1.png";
    public const string ICON_PATH_ARMOR_UPPER_2 = prefix + "armor_upper_2.png";
    public const string ICON_PATH_ARMOR_UPPER_3 = prefix + "armor_upper_3.png";
    public const string ICON_PATH_ARM_1 = prefix + "armor_arm_1.png";
    public const string ICON_PATH_ARM_2 = prefix + "armor_arm_2.png";
    public const string ICON_PATH_ARM_3 = prefix + "armor_arm_3.png";
    public const string ICON_PATH_LOWER_1 = prefix + "armor_lower_1.png";
    public const string ICON_PATH_LOWER_2 = prefix + "armor_lower_2.png";
    public const string ICON_PATH_LOWER_3 = prefix + "armor_lower_3.png";
    public const string ICON_PATH_ACCESSORY_1 = prefix + "armor_accessory_1.png";

    public Sprite _bgCommon;
    public Sprite _bgUnCommon;
    public Sprite _bgRare;
    public Sprite _bgSuperRare;
    public Sprite _bgUltraRare;

    public Sprite _iconCommon;
    public Sprite _iconUnCommon;
    public Sprite _iconRare;
    public Sprite _iconSuperRare;
    public Sprite _iconUltraRare;

    public Sprite _sword;
    public Sprite _spear;
    public Sprite _axe;
    public Sprite _bow;
    public Sprite _magic;

    public Sprite _shieldHeavy;
    public Sprite _shieldLight;

    public Sprite _armorHeavy;
    public Sprite _armorLight;
    public Sprite _armorCloth;

    public Sprite _armHeavy;
    public Sprite _armLight;
    public Sprite _armCloth;

    public Sprite _lowerHeavy;
    public Sprite _lowerLight;
    public Sprite _lowerCloth;

    public Sprite _accessory;

    void Awake()
    {
        // Every sprite field must be assigned before Awake, because .texture is read on each one.
        // An unassigned field throws here and leaves all three lookups unbuilt.
        _dict = new Dictionary<string, Texture2D>
        {
            { ICON_PATH_WEAPON_1, _sword.texture },
            { ICON_PATH_WEAPON_2, _spear.texture },
            { ICON_PATH_WEAPON_3, _axe.texture },
            { ICON_PATH_WEAPON_4, _bow.texture },
            { ICON_PATH_WEAPON_5, _magic.texture },
            { ICON_PATH_ARMOR_SHIELD_1, _shieldHeavy.texture },
            { ICON_PATH_ARMOR_SHIELD_2, _shieldLight.texture },
            { ICON_PATH_ARMOR_UPPER_1, _armorLight.texture },
            { ICON_PATH_ARMOR_UPPER_2, _armorHeavy.texture },
            { ICON_PATH_ARMOR_UPPER_3, _armorCloth.texture },
            { ICON_PATH_ARM_1, _armHeavy.texture },
            { ICON_PATH_ARM_2, _armLight.texture },
            { ICON_PATH_ARM_3, _armCloth.texture },
            { ICON_PATH_LOWER_1, _lowerHeavy.texture },
            { ICON_PATH_LOWER_2, _lowerLight.texture },
            { ICON_PATH_LOWER_3, _lowerCloth.texture },
            { ICON_PATH_ACCESSORY_1, _accessory.texture }
        };

        // Rarity 1 maps to index 1, rarity 2 to index 2 and so on up to 5. The leading duplicate
        // common entry covers rarity 0.
        _bgArray = new Texture2D[]
        {
            _bgCommon.texture,
            _bgCommon.texture,
            _bgUnCommon.texture,
            _bgRare.texture,
            _bgSuperRare.texture,
            _bgUltraRare.texture
        };

        _rarityIconArray = new Texture2D[]
        {
            _iconCommon.texture,
            _iconUnCommon.texture,
            _iconRare.texture,
            _iconSuperRare.texture,
            _iconUltraRare.texture,
        };
    }

    public Texture2D GetIconTexture(string iconPath)
    {
        Texture2D ret = null;

        // TryGetValue leaves ret null on a miss, so an unknown path yields null rather than an
        // exception. A null path does throw, because Dictionary rejects null keys.
        _dict.TryGetValue(iconPath, out ret);

        return ret;
    }

    public Texture2D GetBgTexture(int rarity)
    {
        // Example: rarity 3 returns _bgArray[3], the rare background. Rarity -1 or 6 falls outside
        // 0..5 and returns the common background.
        return (0 <= rarity && rarity < _bgArray.Length) ? _bgArray[rarity] : _bgCommon.texture;
    }

    public Texture2D GetRarityIcon(int rarity)
    {
        // Shift to zero-based: rarity 1 reads index 0 and rarity 5 reads index 4. Rarity 0 gives
        // -1 and takes the fallback branch.
        var idx = rarity - 1;

        return (0 <= idx && idx < _rarityIconArray.Length) ? _rarityIconArray[idx] : _bgCommon.texture;
    }
}

} // UI
