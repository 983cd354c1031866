/*
 * Makes the page footer an Element whose RequiredElement starts cleared.
 */
namespace Jalvinor.TRM.TRMPreview
{
    public class Footer : Element
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Footer()
        {
            RequiredElement = false;
        }
    }
}
