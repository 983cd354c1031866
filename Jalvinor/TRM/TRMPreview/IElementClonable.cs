/*
 * Lets an element produce a copy of itself as an Element.
 */
namespace Jalvinor.TRM.TRMPreview
{
    public interface IElementClonable
    {
        Element Copy();
    }
}
