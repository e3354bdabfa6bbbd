namespace Jalriren.Field
{
	/// <summary>
	/// Scene and field management that App creates with AppCore and AppMain and hands out as
	/// App.field; no part of the client reads anything from it.
	/// </summary>
	public class FieldMain
	{
	}
}
