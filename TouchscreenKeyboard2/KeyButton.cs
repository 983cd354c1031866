using System;
using System.Drawing;
using System.Windows.Forms;

namespace TouchscreenKeyboard2
{
    // One key of the Keyboard: draws its up or down picture and its lines of text, and raises
    // TouchKeyDown when pressed. A toggle key flips KeyIsDown first and stays down until pressed again.
    public class KeyButton : Control
    {
        public event TouchKeyEventDelegate TouchKeyDown;

        Image mImageUp, mImageDown;
        bool mbKeyIsDown, mbAlternate;
        string msLine1 = "", msLine2 = "", msLineAlternate1 = "", msLineAlternate2 = "";

        public bool Toggle { get; set; }

        public KeyButton()
        {
            SetStyle(ControlStyles.Selectable, false);
            ForeColor = Color.White;
            Font = new Font(FontFamily.GenericSansSerif, 12F);
        }

        public Image ImageUp { get { return mImageUp; } set { mImageUp = value; Invalidate(); } }
        public Image ImageDown { get { return mImageDown; } set { mImageDown = value; Invalidate(); } }
        public bool KeyIsDown { get { return mbKeyIsDown; } set { mbKeyIsDown = value; Invalidate(); } }
        // Draws the alternate lines instead (the numeric pad's keys while num is up).
        public bool Alternate { get { return mbAlternate; } set { mbAlternate = value; Invalidate(); } }
        public string Line1 { get { return msLine1; } set { msLine1 = value; Invalidate(); } }
        public string Line2 { get { return msLine2; } set { msLine2 = value; Invalidate(); } }
        public string LineAlternate1 { get { return msLineAlternate1; } set { msLineAlternate1 = value; Invalidate(); } }
        public string LineAlternate2 { get { return msLineAlternate2; } set { msLineAlternate2 = value; Invalidate(); } }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            KeyIsDown = Toggle ? !mbKeyIsDown : true;
            if (TouchKeyDown != null)
                TouchKeyDown(this, this);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!Toggle)
                KeyIsDown = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image img = mbKeyIsDown ? mImageDown : mImageUp;
            if (img != null)
                e.Graphics.DrawImage(img, ClientRectangle);

            string s1 = mbAlternate ? msLineAlternate1 : msLine1;
            string s2 = mbAlternate ? msLineAlternate2 : msLine2;
            using (StringFormat sf = new StringFormat())
            using (Brush br = new SolidBrush(ForeColor))
            {
                sf.Alignment = sf.LineAlignment = StringAlignment.Center;
                if (string.IsNullOrEmpty(s2))
                {
                    e.Graphics.DrawString(s1, Font, br, ClientRectangle, sf);
                }
                else
                {
                    // Two-symbol keys: the shifted symbol above, the plain one below.
                    Rectangle rcTop = new Rectangle(0, 0, Width, Height / 2);
                    e.Graphics.DrawString(s1, Font, br, rcTop, sf);
                    e.Graphics.DrawString(s2, Font, br, new Rectangle(0, rcTop.Height, Width, Height - rcTop.Height), sf);
                }
            }
            base.OnPaint(e);
        }
    }
}
