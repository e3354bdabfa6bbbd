/// <summary>
///  JingleName.names holds every jingle the client plays by name. No code plays a jingle by name
///  (results use the result_win BGM), so the list is empty.
///  </summary>
public class JingleName {
	public static readonly string[] names = new string[] {
	};
}
