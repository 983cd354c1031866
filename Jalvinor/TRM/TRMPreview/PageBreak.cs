/*
 * Derives from Element and adds no members of its own.
 */
namespace Jalvinor.TRM.TRMPreview
{
    public class PageBreak : Element
    {
    }
}
