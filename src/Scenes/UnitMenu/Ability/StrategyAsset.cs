/*
 * Holds the fixed set of battle strategy definitions. The constructor fills typeList with six
 * AIType entries whose ids run from 0 to 5 in list order, so each entry's id equals its index.
 * StrategyListItem relies on this when it indexes its texture list by id. Each entry has a display
 * name, a one-line trend, and a multi-line description that includes a note wrapped in a Unity
 * rich-text color tag.
 */
using System.Collections.Generic;

namespace Scenes.UnitMenu.Ability
{
    public class StrategyAsset : UnityEngine.MonoBehaviour
    {
        public List<AIType> typeList;

        /// <summary>
        /// Ids must stay contiguous from 0 and in list order. A new entry needs a matching texture
        /// at the same index in the list passed to StrategyListItem.SetAIType.
        /// </summary>
        public StrategyAsset()
        {
            List<AIType> list = new List<AIType>();
            // The descriptions use \n for line breaks and <color> tags that a Unity Text component
            // renders only when rich text is enabled.
            list.Add(new AIType
            {
                id = 0,
                name = "通常攻撃",
                trend = "全ての技・術を使用しない",
                description = "通常攻撃のみを行います。\n" +
                "全ての技・術を自分で選択したい場合に使用する戦略です。\n" +
                "\n" +
                "<color=#ffff7f>※戦闘中に戦略を解除すると、全員が通常攻撃を行います。</color>\n",
            });
            list.Add(new AIType
            {
                id = 1,
                name = "全力攻撃",
                trend = "攻撃中心に討伐速度を重視",
                description = "[攻撃]の技・術を主体に戦います。\n" +
                "自分の体力に応じ[吸収]も使います。\n" +
                "トバリが複数いる場合、[敵全体]が対象の技・術を使用するなど、討伐速度を重視した戦略です。\n" +
                "\n" +
                "<color=#ff4e4eff>※上記以外の技・術は使用しません。</color>\n",
            });
            list.Add(new AIType
            {
                id = 2,
                name = "各個撃破",
                trend = "攻撃と回復のバランスを重視",
                description = "[攻撃]だけでなく、[体力回復]や[吸収]、[速度変化]、[攻撃力変化]の技・術を使用する、臨機応変に対応し易い戦略です。\n" +
                "トバリを1体ずつ倒すことを目的としているため、[敵全体]が対象の技・術は使用しません。\n" +
                "\n" +
                "<color=#ffff7f>※助っ人もこの戦略が設定されてます。</color>\n",
            });
            list.Add(new AIType
            {
                id = 3,
                name = "戦線維持",
                trend = "敵視を集める行動を重視",
                description = "[敵視変化][敵視最大]の技・術などで、敵視を集めることが主体の戦略です。\n" +
                "他にも[体力回復]や[吸収]、[耐性変化]などを使用します。\n" +
                "\n" +
                "<color=#ff4e4eff>※[体力回復]は自分を優先して使用します</color>。\n",
            });
            list.Add(new AIType
            {
                id = 4,
                name = "回復支援",
                trend = "味方への回復・支援を重視",
                description = "[体力回復]、[吸収]、[復活]、\n" +
                "[護法壁]、[解毒]など、回復や支援に特化した戦略です。\n" +
                "\n" +
                "<color=#ff4e4eff>※[体力回復]は自分を優先して使用します。\n" +
                "※上記技・術を使用する状況ではない場合は、攻撃を行います。</color>\n",
            });
            list.Add(new AIType
            {
                id = 5,
                name = "妨害工作",
                trend = "敵の能力を低下させる行動重視",
                description = "[行動停止]や、[攻撃力変化]、[生断]、\n" +
                "[速度変化]といった、状態異常効果の技・術を使用してトバリの妨害を目的とした戦略です。\n" +
                "\n" +
                "<color=#ff4e4eff>※上記技・術を使用する状況ではない場合は、攻撃を行います。</color>\n",
            });
            // typeList is assigned only after all six entries are added.
            typeList = list;
        }
    }

    /// <summary>
    /// Plain data record for one strategy; id serves as both its position in typeList and its
    /// texture index.
    /// </summary>
    public class AIType
    {
        public int id;
        public string name;
        public string trend;
        public string description;
    }
}
