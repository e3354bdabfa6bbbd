/// <summary>
/// One field party slot that also notes whether the unit is rented.
/// </summary>
public class FieldPartyVO
{
	public bool is_rental_unit;
	public Jalriren.VO.UnitVO unit_vo;
}
