/*
 * Map lanes stored as a byte: Top is 0, Middle is 1 and Bottom is 2.
 */
namespace Assets._Maps
{
	public enum Lane : byte {
		Top,
		Middle,
		Bottom
	}
}
