/*
 * Holds the user's sound, battle effect, chat filter and garden settings, and turns them into two
 * separate LitJson payloads.
 */
using LitJson;

namespace Jalriren.VO
{
    public class ConfigVO
    {
        public int se_volume;

        public int bgm_volume;

        public int main_volume;

        public int battle_effect_type;

        public bool chat_filter_world;

        public bool chat_filter_field;

        public bool chat_filter_legion;

        public bool chat_filter_recruit;

        public bool chat_filter_group0;

        public bool chat_filter_group1;

        public bool chat_filter_group2;

        /// <summary>
        /// These two flags default to true, while every other flag here defaults to false.
        /// </summary>
        public bool publish_garden = true;

        public bool garden_training_se = true;

        /// <summary>
        /// Wraps the sound, effect and garden settings in an outer "config" key, giving
        /// {"config":{"se":..,"bgm":..,"main":..,...}}; the chat filters are not included.
        /// </summary>
        public JsonData ToParams()
        {
            JsonData jsonData = new JsonData();
            jsonData["se"] = this.se_volume;
            jsonData["bgm"] = this.bgm_volume;
            jsonData["main"] = this.main_volume;
            jsonData["battle_effect_type"] = this.battle_effect_type;
            jsonData["publish_garden"] = this.publish_garden;
            jsonData["garden_training_se"] = this.garden_training_se;
            JsonData jsonData2 = new JsonData();
            jsonData2["config"] = jsonData;
            return jsonData2;
        }

        /// <summary>
        /// Returns a flat object with no wrapper key, one boolean per channel: world, field,
        /// legion, recruit and group_chat0 to group_chat2.
        /// </summary>
        public JsonData ToParamsForChat()
        {
            JsonData jsonData = new JsonData();
            jsonData["world"] = this.chat_filter_world;
            jsonData["field"] = this.chat_filter_field;
            jsonData["legion"] = this.chat_filter_legion;
            jsonData["recruit"] = this.chat_filter_recruit;
            jsonData["group_chat0"] = this.chat_filter_group0;
            jsonData["group_chat1"] = this.chat_filter_group1;
            jsonData["group_chat2"] = this.chat_filter_group2;
            return jsonData;
        }
    }
}
