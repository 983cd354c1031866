/*
 * Makes the page header an Element whose RequiredElement starts cleared.
 */
namespace Jalvinor.TRM.TRMPreview
{
    public class Header : Element
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Header()
        {
            RequiredElement = false;
        }
    }
}
