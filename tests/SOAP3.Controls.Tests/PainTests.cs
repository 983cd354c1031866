using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PainClass;
using Xunit;

// The controls share one display and libgdiplus, which are not safe for test classes running side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOAP3.Controls.Tests
{
	// Pain hosted as the example hosts it: on a shown form, side then colour set, events collected.
	public class PainTests : IDisposable
	{
		readonly Form mForm = new Form();
		readonly Pain mPain = new Pain();
		readonly List<string> mEvents = new List<string>();

		public PainTests()
		{
			mForm.Controls.Add(mPain);
			mPain.side = "Front";
			mPain.colour = Color.Red;
			mPain.clicked += (side, area, pt) => mEvents.Add("clicked " + side + " " + area);
			mPain.complaintSet += () => mEvents.Add("complaintSet");
			mForm.Show();
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		// Centre of the region with the given name, in control pixels.
		Point Centre(string area)
		{
			foreach (RectangleF rc in mPain.areas.Keys)
				if (mPain.areas[rc].ToString() == area)
					return new Point((int)(rc.Left + rc.Width / 2), (int)(rc.Top + rc.Height / 2));
			throw new ArgumentException(area);
		}

		// A left click on the drawing layer at the centre of the named region.
		void Click(string area)
		{
			Control drawing = mPain.Controls.Find("pbDrawing", true)[0];
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, Centre(area).X, Centre(area).Y, 0);
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(drawing, new object[] { e });
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(drawing, new object[] { e });
		}

		[Fact]
		public void ClickRaisesClickedAndTheFirstOneComplaintSet()
		{
			Click("Head");
			Click("Left Hand");
			Assert.Equal(new[] { "clicked Front Head", "complaintSet", "clicked Front Left Hand" }, mEvents);
			Assert.Equal(", Left Hand", mPain.AdditionalAreas);
			Assert.Equal(2, mPain.Points.Count);
		}

		[Fact]
		public void ContextMenuItemReportsTheClickedArea()
		{
			mPain.showContextMenu = true;
			mPain.addContextMenuItem("Sharp");
			mPain.contextMenuSelected += (side, area, item, pt) => mEvents.Add("menu " + side + " " + area + " " + item);
			// The menu runs its own loop until hidden: once it is up, pick the item and hide it (Mono's ContextMenu.Hide).
			ContextMenu menu = mPain.contextMenu;
			menu.Popup += (sender, e) => mPain.BeginInvoke((Action)(() =>
			{
				menu.MenuItems[0].PerformClick();
				typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null);
			}));
			Click("Head");
			Assert.Contains("menu Front Head Sharp", mEvents);
		}
	}
}
