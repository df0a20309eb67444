/// <summary>
/// Identity of this build towards the project's own web services.
/// </summary>
public static class LegalityCheck
{
	/// <summary>
	/// The project's PC id, sent with bug reports as proj_id.
	/// </summary>
	public const string PROJECT_PC_ID = "PROJECT_PC_ID_PLACEHOLDER";
}
