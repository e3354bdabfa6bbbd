/*
 * Holds a unit's name, job kind, face icon path and player-owned flag, and can take all four
 * values from another instance.
 */
namespace Jalriren.VO
{
    public class EquipmentUnitInfoVO
    {
		public EquipmentUnitInfoVO ()
		{
		}
        public string name;                              //ユニット名（呼び名）
        public int job_kind;                             //職業タイプID
        public string face_icon_image_path;              //顔アイコン画像名
        public bool player_unit_flg;                     //プレイヤーが持っているユニットの場合はtrueになる
        //コピー
        public void Copy(EquipmentUnitInfoVO a_equipmentUnitInfoVO) {
            // Overwrites this instance field by field from the argument, sharing its string
            // references. A null argument throws NullReferenceException here.
            this.name                           = a_equipmentUnitInfoVO.name;
            this.job_kind                       = a_equipmentUnitInfoVO.job_kind;
            this.face_icon_image_path           = a_equipmentUnitInfoVO.face_icon_image_path;
            this.player_unit_flg                = a_equipmentUnitInfoVO.player_unit_flg;
        }
    }
}
