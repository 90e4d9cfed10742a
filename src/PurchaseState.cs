/// <summary>
/// Purchase outcomes None, Failed and Completed; None, being 0, is the default.
/// </summary>
public enum PurchaseState
{
	None,
	Failed,
	Completed
}
