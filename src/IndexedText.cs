/*
 * Pairs an integer index with an NLSmartString text value.
 */
using Brimeto.Notelib;

internal struct IndexedText
{
	public int Index;

	public NLSmartString Text;
}
