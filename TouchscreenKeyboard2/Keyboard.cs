/*
 * Turns taps on the designer-built KeyButton controls into strings raised through the TouchKeyDown
 * event. The constructor routes each button by its Line1 text to one of three handlers: num,
 * shift, or a regular key. The Caps Lock, Shift and num keys are toggles whose KeyIsDown state the
 * regular-key handler reads to pick the output text. Every handler ignores taps until the control
 * has painted once.
 */
using System;
using System.Windows.Forms;

namespace TouchscreenKeyboard2
{
    public partial class Keyboard : UserControl
    {
        public event TouchKeyboardEventDelegate TouchKeyDown;
        private void OnTouchKeyDown(object sender, string s)
        {
            if (TouchKeyDown != null)
                TouchKeyDown(sender, s);
        }

        public Keyboard()
        {
            InitializeComponent();

            // Hook up events of the buttons
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is KeyButton)
                {
                    // Routing is by label, so renaming a key's Line1 to or from "num" or "shift"
                    // changes which handler it gets.
                    if (((KeyButton)Controls[i]).Line1.ToLower() == "num")
                    {
                         ((KeyButton)Controls[i]).TouchKeyDown += NumLockKeyButton_TouchKeyDown;
                    }
                    else
                    {
                        if (((KeyButton)Controls[i]).Line1.ToLower() == "shift")
                        {
                            ((KeyButton)Controls[i]).TouchKeyDown += ShiftKeyButton_TouchKeyDown;
                        }
                        else
                        {
                            ((KeyButton)Controls[i]).TouchKeyDown += Keyboard_TouchKeyDown;
                        }
                    }

                    // Only keys whose two first lines differ have a second meaning, such as the
                    // keypad "7"/"Home". Here their Alternate state is set to the opposite of num.
                    if (((KeyButton)Controls[i]).Line1 != ((KeyButton)Controls[i]).LineAlternate1)
                    {
                        ((KeyButton)Controls[i]).Alternate = !NumLockButton.KeyIsDown;
                    }
                }
            }
        }

        // Regular keyboard clicked
        private void Keyboard_TouchKeyDown(object sender, KeyButton btn)
        {
            if (!mbIsReady)
                return;
            
            try
            {
                // With num off, a dual key sends its alternate label plus a space. For example,
                // "7"/"Home" sends "Home ".
                if ((btn.Line1 != btn.LineAlternate1) && (!NumLockButton.KeyIsDown))
                {
                    OnTouchKeyDown(sender, btn.LineAlternate1 + ' ');
                }
                else
                {
                    // Caps Lock and Shift cancel each other. With both down, "A" is sent as "a".
                    bool caps = CapsLockButton.KeyIsDown;
                    if (ShiftButtonLeft.KeyIsDown) caps = !caps;
                    if (btn.Line1.Length == 1)
                    {
                        // Keys with a second line ignore Caps Lock. Shift picks the upper symbol,
                        // so "!"/"1" gives "!" with Shift and "1" without.
                        if (btn.Line2.Length == 0)
                            OnTouchKeyDown(sender, caps ? btn.Line1 : btn.Line1.ToLower());
                        else
                            if (ShiftButtonLeft.KeyIsDown)
                            {
                                OnTouchKeyDown(sender, btn.Line1);
                            }
                            else
                            {
                                OnTouchKeyDown(sender, btn.Line2);
                            }

                        // Shift acts on one character only. It is released on both sides after any
                        // single-character key.
                        ShiftButtonLeft.KeyIsDown = ShiftButtonRight.KeyIsDown = false;
                    }
                    else
                    {
                        // Multi-character or empty labels, such as "Enter" or the blank tab keys,
                        // are sent unchanged.
                        OnTouchKeyDown(sender, btn.Line1);
                    }
                }
            }
            catch
            {
                throw;
            }
        }


        // Shift key clicked
        bool mbShift;
        private void ShiftKeyButton_TouchKeyDown(object sender, KeyButton e)
        {
            if (!mbIsReady)
                return;
            // Both Shift keys mirror whichever one was tapped. That is why the key handler only
            // checks the left one.
            mbShift = e.KeyIsDown;
            ShiftButtonLeft.KeyIsDown = ShiftButtonRight.KeyIsDown = mbShift;
        }

        // Numlock clicked
        private void NumLockKeyButton_TouchKeyDown(object sender, KeyButton btn)
        {
            if (!mbIsReady)
                return;
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is KeyButton)
                {
                    if (((KeyButton)Controls[i]).Line1 != ((KeyButton)Controls[i]).LineAlternate1)
                    {
                        ((KeyButton)Controls[i]).Alternate = !NumLockButton.KeyIsDown;
                    }
                }
            }
        }

        bool mbIsReady;
        /// <summary>
        /// Taps that arrive before the first Paint are dropped.
        /// </summary>
        private void Keyboard_Paint(object sender, PaintEventArgs e)
        {
            mbIsReady = true;
        }
    }
}
