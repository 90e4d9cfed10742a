/// <summary>
/// WeaponBehavior.Upgrade picks damage, clip size with reload count, or range by this.
/// </summary>
public enum UpgradeType
{
	Damage,
	ClipSize,
	Range
}
