/*
 * Wraps the block-list endpoints: load hands the raw reply to the caller, add posts a player id,
 * remove posts to a per-player path, and blocked searches playerIds for an id. Callbacks only run
 * on success, since no error callbacks are passed.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy
{
    public class BlockProxy : BaseProxy
    {
        public BlockProxy()
        {
        }

        public void load(Action<JsonData> callback)
        {
            loader.GetJSON("/api/blocks.json", null,
                delegate(JsonData json) {
                callback(json);
            });
        }

        public List<string> playerIds()
        {
            List<string> ids = new List<string>();
            return ids;
        }

        public bool blocked(int player_id)
        {
            var ids = playerIds();
            // The id is turned into its decimal string so that it can be compared with the string
            // entries of the list.
            var index = ids.IndexOf(player_id + "");
            return index >= 0;
        }

        public void add(PlayerVO playerVO, Action callback)
        {
            JsonData hash = new JsonData();
            hash["id"] = playerVO.id;

            loader.PostJSON("/api/blocks.json",
                hash,
                delegate(JsonData json) {
                callback();
            });
        }

        public void remove(int player_id, Action callback)
        {
            loader.PostJSON("/api/blocks/" + player_id + "/remove.json",
                null,
                delegate(JsonData json) {
                callback();
            });
        }
    }
}
