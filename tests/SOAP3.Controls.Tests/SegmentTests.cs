/*
 * Checks a front-side Segment placed in a SOAPImageControl whose base image is plain red and whose
 * highlighted image is plain blue, so the painted pixels show which image is drawn. Clicks go
 * through the protected OnClick by reflection, and the CheckFrontBack reports are collected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SOAPImageControls;
using Xunit;

namespace SOAP3.Controls.Tests
{
	// A Segment in a SOAPImageControl on a shown form, as the example hosts it.
	public class SegmentTests : IDisposable
	{
		readonly Form mForm = new Form();
		readonly SOAPImageControl mImage = new SOAPImageControl();
		readonly Segment mSegment = new Segment();
		readonly List<bool> mFrontBack = new List<bool>();

		public SegmentTests()
		{
			mImage.SetBounds(0, 0, 100, 200);
			mImage.BaseImage = Filled(Color.Red);
			mImage.BaseImageHighlighted = Filled(Color.Blue);
			mImage.Style = SOAPImageControl.eStyle.RoundRect;
			mForm.Controls.Add(mImage);
			mSegment.FrontBack = Segment.eFrontBack.Front;
			mSegment.SetBounds(25, 50, 50, 40);
			mSegment.Tag = "Added";
			mSegment.CheckFrontBack += (sender, bFront) => mFrontBack.Add(bFront);
			mImage.Controls.Add(mSegment);
			mForm.Show();
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		/// <summary>
		/// The bitmap matches the 100x200 control size, so every pixel the segment draws from it
		/// has the single fill colour.
		/// </summary>
		static Bitmap Filled(Color c)
		{
			Bitmap bmp = new Bitmap(100, 200);
			using (Graphics g = Graphics.FromImage(bmp))
				g.Clear(c);
			return bmp;
		}

		void Click()
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mSegment, new object[] { EventArgs.Empty });
		}

		Color Painted(int x, int y)
		{
			Bitmap bmp = new Bitmap(mSegment.Width, mSegment.Height);
			mSegment.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
			return bmp.GetPixel(x, y);
		}

		[Fact]
		public void ClickTogglesHighlightAndReportsItsSide()
		{
			Click();
			Assert.True(mSegment.Highlighted);
			Assert.Equal(new[] { true }, mFrontBack);
			// The middle of the segment shows the blue highlight while its corner (0,0) stays red,
			// outside the rounded shape.
			Assert.Equal(Color.Blue.ToArgb(), Painted(25, 20).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), Painted(0, 0).ToArgb());
			Click();
			Assert.False(mSegment.Highlighted);
			// The second click turns the highlight off without adding a second report.
			Assert.Equal(new[] { true }, mFrontBack);
			Assert.Equal(Color.Red.ToArgb(), Painted(25, 20).ToArgb());
		}

		[Fact]
		public void KeepsItsProportionalPlaceWhenTheParentResizes()
		{
			mImage.Size = new Size(200, 400);
			// Doubling the parent from 100x200 to 200x400 doubles every bound, so (25, 50, 50, 40)
			// becomes (50, 100, 100, 80).
			Assert.Equal(new Rectangle(50, 100, 100, 80), mSegment.Bounds);
		}
	}
}
