using System.Drawing;

namespace PainClass
{
	public delegate void UpdatedDelegate(string side, string area);
	public delegate void ComplaintSet();
	public delegate void ClickedDelegate(string side, string area, Point pt);
	public delegate void ContextMenuDelegate(string side, string area, string item, Point pt);

	/// <summary>
	/// A control that reports the area under the pointer through its updated event.
	/// </summary>
	public interface UpdatedDelegateInterface
	{
		event UpdatedDelegate updated;
	}
}
