using System;
using System.Windows.Forms;
using TouchscreenKeyboard2;

namespace TouchscreenKeyboard2.Example
{
    // A form with the keyboard and a text box that each TouchKeyDown text is written into.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "Touchscreen keyboard";
            TextBox textBox = new TextBox();
            textBox.Dock = DockStyle.Top;
            Keyboard keyboard = new Keyboard();
            keyboard.Dock = DockStyle.Fill;
            keyboard.TouchKeyDown += (sender, s) => textBox.AppendText(s);
            form.ClientSize = new System.Drawing.Size(keyboard.Width, keyboard.Height + textBox.Height);
            form.Controls.Add(keyboard);
            form.Controls.Add(textBox);
            Application.Run(form);
        }
    }
}
