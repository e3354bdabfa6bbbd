/*
 * Loads a player's invitation status into a caller-supplied InvitationVO and submits invite codes.
 * Load fills the given object in place before calling back, so any screen holding that object sees
 * the new values.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;

namespace Jalriren.Proxy {
  //招待のやりとり
  public class InvitationProxy : BaseProxy {
    public InvitationProxy() { }

    // 招待情報ロード
    public void Load(InvitationVO vo, Action callback) {
      loader.GetJSON( "/api/invitations.json", null,
                     (LitJson.JsonData json)=>{
                       BuildInvitationVO(vo, json);
                       callback();
                     });
    }

    // InvitationVOを作る
    InvitationVO BuildInvitationVO( InvitationVO vo, LitJson.JsonData json ) {
      vo.senario_invalid = (bool)json["senario_invalid"];
      vo.invited = (bool)json["invited"];
      vo.first_num = (int)json["first_num"];
      vo.second_num = (int)json["second_num"];

      // The parent is the player who invited this one; a null entry in the response clears any
      // earlier parent.
      if (json["invite_player"] != null) {
        vo.parent_player = new PlayerVO( );
        vo.parent_player.id = (int)json["invite_player"]["id"];
        vo.parent_player.name = (string)json["invite_player"]["name"];
      }
      else {
        vo.parent_player = null;
      }

      // The child list is cleared and rebuilt so that it mirrors the response exactly, with one
      // PlayerVO per invited player holding only id and name.
      vo.child_players.Clear();
      JsonData childJson = json["invited_players"];
      PlayerVO childPlayerVO = null;
      for (int i = 0; i < childJson.Count; i++) {
        childPlayerVO = new PlayerVO();
        childPlayerVO.id = (int)childJson[i]["id"];
        childPlayerVO.name = (string)childJson[i]["name"];
        vo.child_players.Add(childPlayerVO);
      }
      return vo;
    }

    // 招待コードを入力して、招待を実施する
    public void Create(string invite_code, Action callback) {
      LitJson.JsonData postData = new LitJson.JsonData();
      postData["invite_code"] = invite_code;

      // Success only runs the callback. No error handler is passed and nothing is reloaded, so the
      // invitation data stays as it was until Load is called again.
      loader.PostJSON (
                       @"/api/invitations.json", postData,
                       delegate(LitJson.JsonData json) {
                         callback();
                       }
      );
    }
  }
}
