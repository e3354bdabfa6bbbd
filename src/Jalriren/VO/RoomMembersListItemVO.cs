/*
 * Holds one room member row: order, the raid player, join, self and selection flags, unit icons
 * keyed by string, and click and kick handlers.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

using Jalriren.Core;
using Jalriren.Util;
using System;

namespace Jalriren.VO
{
    public class RoomMembersListItemVO
    {
        public int order;
        public RaidPlayerVO raidPlayerVO;
        public bool isJoin;
        public bool isSelf;
        public bool isSelected;
        public Dictionary<string, Texture2D> unitIconTextureDic = new Dictionary<string, Texture2D>();
        public Action<RaidPlayerVO, bool> onClick = null;
        public Action<RaidPlayerVO, int> onClickKickButton = null;
    }
}
