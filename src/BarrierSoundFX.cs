/// <summary>
/// Three cases, Drop, Hit and Restore, valued zero, one and two.
/// </summary>
public enum BarrierSoundFX
{
	Drop,
	Hit,
	Restore
}
