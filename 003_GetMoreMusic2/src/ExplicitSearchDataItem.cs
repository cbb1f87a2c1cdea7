/*
 * Data item carrying one search term, set once at construction.
 */
namespace GetMoreMusic2
{
	public class ExplicitSearchDataItem : ZAP.Core.ZDataItem
	{
		public readonly ZAP.Core.ZString Term;

		public ExplicitSearchDataItem(ZAP.Core.ZString term)
		{
			Term = term;
		}
	}
}
