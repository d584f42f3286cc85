/*
 * A two-state configuration switch: AUS is 0 (off) and EIN is 1 (on).
 */
namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
	public enum TKonfigurationsschalter
	{
		AUS,
		EIN
	}
}
