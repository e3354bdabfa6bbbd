/// <summary>
///  SEName.names holds every sound effect the client loads from the SE asset bundles by name
///  (SoundManager.PlaySE and SEPlayer.audioClipNames), in alphabetical order.
///  </summary>
public class SEName {
	public static readonly string[] names = new string[] {
		"bossdead",
		"critical",
		"enemydead",
		"enemyselect",
		"se_00_enemystance",
		"select",
		"stamp",
	};
}
