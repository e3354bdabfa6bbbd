/*
 * Holds one selectable friend row with its selection state and click handler.
 */
using System;
using LitJson;
using UnityEngine;

namespace Jalriren.VO
{
    public class SelectableFriendsListItemVO
    {
        public FriendVO friendVO;
        public bool     isSelected;
        public Action<FriendVO, bool> onClick = null;
    }
}
