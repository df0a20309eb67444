namespace Assets._Common
{
	/// <summary>
	/// How a statistic value is shown: as a base value or as an increase.
	/// </summary>
	public enum StatisticDisplayType
	{
		Base,
		Increase
	}
}
