/*
 * Lists three highlight colours: Red, Yellow and Green.
 */
namespace LordAmbermaze.Core
{
	public enum CellHighlightType
	{
		Red,
		Yellow,
		Green
	}
}
