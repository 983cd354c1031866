using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TouchscreenKeyboard2.Tests
{
	// The keyboard hosted as the example hosts it: on a shown form, each TouchKeyDown text collected.
	public class KeyboardTests : IDisposable
	{
		readonly Form mForm = new Form();
		readonly Keyboard mKeyboard = new Keyboard();
		readonly List<string> mTexts = new List<string>();

		public KeyboardTests()
		{
			mKeyboard.TouchKeyDown += (sender, s) => mTexts.Add(s);
			mForm.Controls.Add(mKeyboard);
		}

		public void Dispose()
		{
			mForm.Dispose();
		}

		void Show()
		{
			mForm.Show();
			mKeyboard.Refresh();
		}

		// The key whose first line is line1 (the leftmost such key).
		KeyButton Key(string line1)
		{
			return mKeyboard.Controls.OfType<KeyButton>().Where(k => k.Line1 == line1).OrderBy(k => k.Left).First();
		}

		// Mouse clicks on the keys named by their first lines; gives the texts the keyboard sent.
		List<string> Press(params string[] line1s)
		{
			mTexts.Clear();
			MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (string line1 in line1s)
			{
				KeyButton key = Key(line1);
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
				down.Invoke(key, new object[] { e });
				up.Invoke(key, new object[] { e });
			}
			return new List<string>(mTexts);
		}

		[Fact]
		public void LetterKeyGivesItsLetter()
		{
			Show();
			Assert.Equal(new[] { "q", "a" }, Press("Q", "A"));
		}

		[Fact]
		public void PressesBeforeTheFirstPaintAreIgnored()
		{
			Assert.Empty(Press("A", "Enter"));
		}

		[Fact]
		public void ShiftAndCapsLockGiveShiftedOrCapitalText()
		{
			Show();
			// Shift lasts one character and picks the upper symbol of a two-symbol key.
			Assert.Equal(new[] { "A", "a", "!", "1" }, Press("Shift", "A", "A", "Shift", "!", "!"));
			// Caps Lock sends its name, capitalises letters but not symbols; Shift inverts it.
			Assert.Equal(new[] { "Caps Lock", "A", "1", "a", "A" }, Press("Caps Lock", "A", "!", "Shift", "A", "A"));
			Assert.Equal(new[] { "Caps Lock", "a" }, Press("Caps Lock", "A"));
		}

		[Fact]
		public void BackAndEnterGiveTheirWords()
		{
			Show();
			Assert.Equal(new[] { "<- Back", "Enter" }, Press("<- Back", "Enter"));
		}

		[Fact]
		public void NumLockSwitchesTheNumericPadText()
		{
			Show();
			// Num is up at the start: the pad sends its alternate labels with a space appended.
			Assert.Equal(new[] { "Home ", "← ", "Del " }, Press("7", "4", "."));
			Assert.True(Key("7").Alternate);
			Assert.Equal(new[] { "7", "4", "." }, Press("num", "7", "4", "."));
			Assert.False(Key("7").Alternate);
			Assert.Equal(new[] { "Home " }, Press("num", "7"));
			Assert.True(Key("7").Alternate);
		}
	}
}
