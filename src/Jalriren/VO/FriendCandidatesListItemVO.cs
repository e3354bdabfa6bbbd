/*
 * Holds one friend-candidate row: the candidate, selection state, face icon, and a click handler
 * given the candidate and a flag.
 */
using System;
using LitJson;
using UnityEngine;

namespace Jalriren.VO
{
    public class FriendCandidatesListItemVO
    {
        public FriendCandidateVO friendCandidateVO;
        public bool              isSelected;
        public Action<FriendCandidateVO, bool> onClick = null;
        public Texture2D   support_face_icon;
    }
}
