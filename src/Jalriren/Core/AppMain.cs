/*
 * Holds client-wide settings as plain public fields: the current flow mode, volume levels and
 * battle options, with setMode as its only behavior.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Beebyte.Obfuscator;

namespace Jalriren.Core
{
	//===================================================================================
	[SkipRename]
	public class AppMain
	{
		///////////////////////////////////////////
		public const int MODE_NONE			= 0;
		/// <summary>
		/// Modes are grouped by tens per phase, with INIT, WAIT and LOOP steps numbered
		/// consecutively inside a group. setMode stores any int without checking it against this
		/// list.
		/// </summary>
		public const int MODE_CHAR_MAKE_INIT= 10;
		public const int MODE_CHAR_MAKE_LOOP= 11;
		public const int MODE_OPENING_INIT	= 20;
		public const int MODE_OPENING_INIT_WAIT= 21;
		public const int MODE_OPENING_LOOP	= 22;
		public const int MODE_PLAYER_MAKE_INIT=30;
		public const int MODE_PLAYER_MAKE_LOOP=31;
		public const int MODE_INIT_FAYE_START= 40;
		public const int MODE_INIT_START	= 41;
		public const int MODE_INIT_WAIT		= 42;
		public const int MODE_DATA_INIT_WAIT	= 43;
		public const int MODE_LOOP			= 44;
		public const int MODE_FIELD_INIT	= 100;
		public const int MODE_FIELD_LOOP	= 101;
		///////////////////////////////////////////

		public int mode;
		/// <summary>
		/// Volume levels start at 80; no range is enforced here.
		/// </summary>
		public int main_volume = 80;
		public int se_volume = 80;
		public int bgm_volume = 80;

		public int battle_effect_type;

		/// <summary>
		/// バトル中に再接続のAPIをコールしたか
		/// サーバーに送信するときのrestart_flagでnew_roomの代わりに使われる
		/// </summary>
		public bool battleCanRestartApiCalled;
		
		public AppMain(){}
		
		public void setMode(int a_mode)
		{
			mode = a_mode;
		}

	}
}
