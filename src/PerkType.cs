// Perk chosen on the after-death screen; values are the indices of PlayerController.ActivePerk (0 = none).
public enum PerkType
{
	None = 0
}
