namespace Jalvinor.TRM.TRMPreview
{
	/// <summary>
	/// A summary of a link's traces; OverlayTraces draws them over each other.
	/// </summary>
	public class TraceSummary : Element
	{
		private bool bOverlayTraces = false;

		public bool OverlayTraces
		{
			get { return bOverlayTraces; }
			set { bOverlayTraces = value; }
		}
	}
}
