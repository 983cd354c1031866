/*
 * Declares Copy, which returns a duplicate Element of the implementer.
 */
namespace Elements{
	public interface IElementClonable{
		Element Copy();
	}
}
