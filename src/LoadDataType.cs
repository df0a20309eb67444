/// <summary>
/// Kinds of downloadable data; a kind's bundles are named after it, e.g. "SkillDataPackage".
/// </summary>
public enum LoadDataType
{
	Icons,
	SkillData
}
