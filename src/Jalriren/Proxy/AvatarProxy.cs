/*
 * Calls the per-unit avatar endpoints to list the avatars for a unit and to put one on or take it
 * off. Change and PutOff update the passed UnitVO in place from the reply, then run the optional
 * callback.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class AvatarProxy : BaseProxy
	{
		public void List( UnitVO unitVO, Action<List<AvatarVO>> callback )
		{
			string url = "/api/units/" + unitVO.id + "/avatars.json";
			loader.GetJSON( url, null, callback: (JsonData json) =>{
				List<AvatarVO> avatarVOs = new List<AvatarVO>();
				// The reply is read as an array, and each element becomes one AvatarVO, kept in
				// the same order.
				for( int i = 0; i < json.Count; ++i ) {
					AvatarVO vo = new AvatarVO();
					json2vo(vo, json[i]);
					avatarVOs.Add(vo);
				}
				callback(avatarVOs);
			});
		}
		
		public void Change( UnitVO unitVO, AvatarVO avatarVO, Action callback = null )
		{
			string url = "/api/units/" + unitVO.id + "/change_avatar.json";
			JsonData json = new JsonData();
			json["code"] = avatarVO.avatar_code;
			loader.PostJSON( url, json, callback: (JsonData _json) => {
				unitVO.face_name_avatar = (string)_json["face_name_avatar"];
				// The chosen avatar's job_name is the default, and a job_name_avatar in the reply
				// replaces it.
				unitVO.job_name_avatar = avatarVO.job_name;
				if( _json.Keys.Contains("job_name_avatar") ) {
					unitVO.job_name_avatar = (string)_json["job_name_avatar"];
				}
				if (callback != null) {
					callback();
				}
			} );
		}
		
		public void PutOff( UnitVO unitVO, Action callback = null )
		{
			string url = "/api/units/" + unitVO.id + "/remove_avatar.json";
			loader.PostJSON( url, callback: (JsonData json) => {
				unitVO.face_name_avatar = (string)json["face_name_avatar"];
				// When the reply has no job_name_avatar, the unit's job avatar name is cleared to
				// null.
				unitVO.job_name_avatar = null;
				if( json.Keys.Contains("job_name_avatar") ) {
					unitVO.job_name_avatar = (string)json["job_name_avatar"];
				}
				if (callback != null) {
					callback();
				}
			} );
		}
	}
}
