/// <summary>
/// Request kinds, numbered 0, 1 and 2 in declared order.
/// </summary>
public enum OuyaRequestType
{
	IAPInitialization,
	MORE_CHARACTERS,
	MORE_LEVELS
}
