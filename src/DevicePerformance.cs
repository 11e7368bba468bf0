/// <summary>
/// Device speed tiers in rising order; cast to int they rank 0 to 2.
/// </summary>
public enum DevicePerformance
{
	Low,
	Mid,
	High
}
