/// <summary>
/// No repair or repairing; None, being 0, is the default value.
/// </summary>
public enum RepairState
{
	None,
	Repairing
}
