namespace TouchscreenKeyboard2
{
    partial class Keyboard
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Keyboard));
            this.NumLockButton = new TouchscreenKeyboard2.KeyButton();
            this.keyButton65 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton64 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton61 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton62 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton63 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton58 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton59 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton60 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton57 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton56 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton55 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton54 = new TouchscreenKeyboard2.KeyButton();
            this.ShiftButtonRight = new TouchscreenKeyboard2.KeyButton();
            this.keyButton43 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton44 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton45 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton46 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton47 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton48 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton49 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton50 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton51 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton52 = new TouchscreenKeyboard2.KeyButton();
            this.ShiftButtonLeft = new TouchscreenKeyboard2.KeyButton();
            this.keyButton41 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton30 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton31 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton32 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton33 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton34 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton35 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton36 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton37 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton38 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton39 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton40 = new TouchscreenKeyboard2.KeyButton();
            this.CapsLockButton = new TouchscreenKeyboard2.KeyButton();
            this.keyButton28 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton27 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton26 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton25 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton24 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton23 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton22 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton21 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton20 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton19 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton18 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton17 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton16 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton15 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton14 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton13 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton12 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton11 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton10 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton9 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton8 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton7 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton6 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton5 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton4 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton3 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton2 = new TouchscreenKeyboard2.KeyButton();
            this.keyButton1 = new TouchscreenKeyboard2.KeyButton();
            this.SuspendLayout();
            // 
            // NumLockButton
            // 
            this.NumLockButton.Alternate = false;
            this.NumLockButton.BackColor = System.Drawing.Color.Black;
            this.NumLockButton.ImageDown = ((System.Drawing.Image)(resources.GetObject("NumLockButton.ImageDown")));
            this.NumLockButton.ImageUp = ((System.Drawing.Image)(resources.GetObject("NumLockButton.ImageUp")));
            this.NumLockButton.KeyIsDown = false;
            this.NumLockButton.Line1 = "num";
            this.NumLockButton.Line2 = "";
            this.NumLockButton.LineAlternate1 = "num";
            this.NumLockButton.LineAlternate2 = "";
            this.NumLockButton.Location = new System.Drawing.Point(822, 3);
            this.NumLockButton.Name = "NumLockButton";
            this.NumLockButton.Size = new System.Drawing.Size(54, 55);
            this.NumLockButton.TabIndex = 65;
            this.NumLockButton.Toggle = true;
            this.NumLockButton.TouchKeyDown += new TouchscreenKeyboard2.TouchKeyEventDelegate(this.NumLockKeyButton_TouchKeyDown);
            // 
            // keyButton65
            // 
            this.keyButton65.Alternate = false;
            this.keyButton65.BackColor = System.Drawing.Color.Black;
            this.keyButton65.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton65.ImageDown")));
            this.keyButton65.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton65.ImageUp")));
            this.keyButton65.KeyIsDown = false;
            this.keyButton65.Line1 = ".";
            this.keyButton65.Line2 = "";
            this.keyButton65.LineAlternate1 = "Del";
            this.keyButton65.LineAlternate2 = "";
            this.keyButton65.Location = new System.Drawing.Point(930, 223);
            this.keyButton65.Name = "keyButton65";
            this.keyButton65.Size = new System.Drawing.Size(54, 55);
            this.keyButton65.TabIndex = 64;
            this.keyButton65.Toggle = false;
            // 
            // keyButton64
            // 
            this.keyButton64.Alternate = false;
            this.keyButton64.BackColor = System.Drawing.Color.Black;
            this.keyButton64.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Down;
            this.keyButton64.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Up;
            this.keyButton64.KeyIsDown = false;
            this.keyButton64.Line1 = "0";
            this.keyButton64.Line2 = "";
            this.keyButton64.LineAlternate1 = "";
            this.keyButton64.LineAlternate2 = "";
            this.keyButton64.Location = new System.Drawing.Point(822, 223);
            this.keyButton64.Name = "keyButton64";
            this.keyButton64.Size = new System.Drawing.Size(110, 55);
            this.keyButton64.TabIndex = 63;
            this.keyButton64.Toggle = false;
            // 
            // keyButton61
            // 
            this.keyButton61.Alternate = false;
            this.keyButton61.BackColor = System.Drawing.Color.Black;
            this.keyButton61.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton61.ImageDown")));
            this.keyButton61.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton61.ImageUp")));
            this.keyButton61.KeyIsDown = false;
            this.keyButton61.Line1 = "3";
            this.keyButton61.Line2 = "";
            this.keyButton61.LineAlternate1 = "";
            this.keyButton61.LineAlternate2 = "";
            this.keyButton61.Location = new System.Drawing.Point(930, 168);
            this.keyButton61.Name = "keyButton61";
            this.keyButton61.Size = new System.Drawing.Size(54, 55);
            this.keyButton61.TabIndex = 62;
            this.keyButton61.Toggle = false;
            // 
            // keyButton62
            // 
            this.keyButton62.Alternate = false;
            this.keyButton62.BackColor = System.Drawing.Color.Black;
            this.keyButton62.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton62.ImageDown")));
            this.keyButton62.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton62.ImageUp")));
            this.keyButton62.KeyIsDown = false;
            this.keyButton62.Line1 = "2";
            this.keyButton62.Line2 = "";
            this.keyButton62.LineAlternate1 = "↓";
            this.keyButton62.LineAlternate2 = "";
            this.keyButton62.Location = new System.Drawing.Point(876, 168);
            this.keyButton62.Name = "keyButton62";
            this.keyButton62.Size = new System.Drawing.Size(54, 55);
            this.keyButton62.TabIndex = 61;
            this.keyButton62.Toggle = false;
            // 
            // keyButton63
            // 
            this.keyButton63.Alternate = false;
            this.keyButton63.BackColor = System.Drawing.Color.Black;
            this.keyButton63.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton63.ImageDown")));
            this.keyButton63.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton63.ImageUp")));
            this.keyButton63.KeyIsDown = false;
            this.keyButton63.Line1 = "1";
            this.keyButton63.Line2 = "";
            this.keyButton63.LineAlternate1 = "End";
            this.keyButton63.LineAlternate2 = "";
            this.keyButton63.Location = new System.Drawing.Point(822, 168);
            this.keyButton63.Name = "keyButton63";
            this.keyButton63.Size = new System.Drawing.Size(54, 55);
            this.keyButton63.TabIndex = 60;
            this.keyButton63.Toggle = false;
            // 
            // keyButton58
            // 
            this.keyButton58.Alternate = false;
            this.keyButton58.BackColor = System.Drawing.Color.Black;
            this.keyButton58.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton58.ImageDown")));
            this.keyButton58.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton58.ImageUp")));
            this.keyButton58.KeyIsDown = false;
            this.keyButton58.Line1 = "6";
            this.keyButton58.Line2 = "";
            this.keyButton58.LineAlternate1 = "→";
            this.keyButton58.LineAlternate2 = "";
            this.keyButton58.Location = new System.Drawing.Point(930, 113);
            this.keyButton58.Name = "keyButton58";
            this.keyButton58.Size = new System.Drawing.Size(54, 55);
            this.keyButton58.TabIndex = 59;
            this.keyButton58.Toggle = false;
            // 
            // keyButton59
            // 
            this.keyButton59.Alternate = false;
            this.keyButton59.BackColor = System.Drawing.Color.Black;
            this.keyButton59.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton59.ImageDown")));
            this.keyButton59.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton59.ImageUp")));
            this.keyButton59.KeyIsDown = false;
            this.keyButton59.Line1 = "5";
            this.keyButton59.Line2 = "";
            this.keyButton59.LineAlternate1 = "";
            this.keyButton59.LineAlternate2 = "";
            this.keyButton59.Location = new System.Drawing.Point(876, 113);
            this.keyButton59.Name = "keyButton59";
            this.keyButton59.Size = new System.Drawing.Size(54, 55);
            this.keyButton59.TabIndex = 58;
            this.keyButton59.Toggle = false;
            // 
            // keyButton60
            // 
            this.keyButton60.Alternate = false;
            this.keyButton60.BackColor = System.Drawing.Color.Black;
            this.keyButton60.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton60.ImageDown")));
            this.keyButton60.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton60.ImageUp")));
            this.keyButton60.KeyIsDown = false;
            this.keyButton60.Line1 = "4";
            this.keyButton60.Line2 = "";
            this.keyButton60.LineAlternate1 = "←";
            this.keyButton60.LineAlternate2 = "";
            this.keyButton60.Location = new System.Drawing.Point(822, 113);
            this.keyButton60.Name = "keyButton60";
            this.keyButton60.Size = new System.Drawing.Size(54, 55);
            this.keyButton60.TabIndex = 57;
            this.keyButton60.Toggle = false;
            // 
            // keyButton57
            // 
            this.keyButton57.Alternate = false;
            this.keyButton57.BackColor = System.Drawing.Color.Black;
            this.keyButton57.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton57.ImageDown")));
            this.keyButton57.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton57.ImageUp")));
            this.keyButton57.KeyIsDown = false;
            this.keyButton57.Line1 = "9";
            this.keyButton57.Line2 = "";
            this.keyButton57.LineAlternate1 = "";
            this.keyButton57.LineAlternate2 = "";
            this.keyButton57.Location = new System.Drawing.Point(930, 58);
            this.keyButton57.Name = "keyButton57";
            this.keyButton57.Size = new System.Drawing.Size(54, 55);
            this.keyButton57.TabIndex = 56;
            this.keyButton57.Toggle = false;
            // 
            // keyButton56
            // 
            this.keyButton56.Alternate = false;
            this.keyButton56.BackColor = System.Drawing.Color.Black;
            this.keyButton56.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton56.ImageDown")));
            this.keyButton56.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton56.ImageUp")));
            this.keyButton56.KeyIsDown = false;
            this.keyButton56.Line1 = "8";
            this.keyButton56.Line2 = "";
            this.keyButton56.LineAlternate1 = "↑";
            this.keyButton56.LineAlternate2 = "";
            this.keyButton56.Location = new System.Drawing.Point(876, 58);
            this.keyButton56.Name = "keyButton56";
            this.keyButton56.Size = new System.Drawing.Size(54, 55);
            this.keyButton56.TabIndex = 55;
            this.keyButton56.Toggle = false;
            // 
            // keyButton55
            // 
            this.keyButton55.Alternate = false;
            this.keyButton55.BackColor = System.Drawing.Color.Black;
            this.keyButton55.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton55.ImageDown")));
            this.keyButton55.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton55.ImageUp")));
            this.keyButton55.KeyIsDown = false;
            this.keyButton55.Line1 = "7";
            this.keyButton55.Line2 = "";
            this.keyButton55.LineAlternate1 = "Home";
            this.keyButton55.LineAlternate2 = "";
            this.keyButton55.Location = new System.Drawing.Point(822, 58);
            this.keyButton55.Name = "keyButton55";
            this.keyButton55.Size = new System.Drawing.Size(54, 55);
            this.keyButton55.TabIndex = 54;
            this.keyButton55.Toggle = false;
            // 
            // keyButton54
            // 
            this.keyButton54.Alternate = false;
            this.keyButton54.BackColor = System.Drawing.Color.Black;
            this.keyButton54.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.SpaceKey_Down;
            this.keyButton54.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.SpaceKey_Up;
            this.keyButton54.KeyIsDown = false;
            this.keyButton54.Line1 = " ";
            this.keyButton54.Line2 = "";
            this.keyButton54.LineAlternate1 = " ";
            this.keyButton54.LineAlternate2 = "";
            this.keyButton54.Location = new System.Drawing.Point(217, 224);
            this.keyButton54.Name = "keyButton54";
            this.keyButton54.Size = new System.Drawing.Size(380, 55);
            this.keyButton54.TabIndex = 53;
            this.keyButton54.Toggle = false;
            // 
            // ShiftButtonRight
            // 
            this.ShiftButtonRight.Alternate = false;
            this.ShiftButtonRight.BackColor = System.Drawing.Color.Black;
            this.ShiftButtonRight.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.ShiftKey_Down;
            this.ShiftButtonRight.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.ShiftKey_Up;
            this.ShiftButtonRight.KeyIsDown = false;
            this.ShiftButtonRight.Line1 = "Shift";
            this.ShiftButtonRight.Line2 = "";
            this.ShiftButtonRight.LineAlternate1 = "Shift";
            this.ShiftButtonRight.LineAlternate2 = "";
            this.ShiftButtonRight.Location = new System.Drawing.Point(679, 168);
            this.ShiftButtonRight.Name = "ShiftButtonRight";
            this.ShiftButtonRight.Size = new System.Drawing.Size(136, 55);
            this.ShiftButtonRight.TabIndex = 52;
            this.ShiftButtonRight.Toggle = true;
            // 
            // keyButton43
            // 
            this.keyButton43.Alternate = false;
            this.keyButton43.BackColor = System.Drawing.Color.Black;
            this.keyButton43.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton43.ImageDown")));
            this.keyButton43.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton43.ImageUp")));
            this.keyButton43.KeyIsDown = false;
            this.keyButton43.Line1 = "?";
            this.keyButton43.Line2 = "/";
            this.keyButton43.LineAlternate1 = "?";
            this.keyButton43.LineAlternate2 = "/";
            this.keyButton43.Location = new System.Drawing.Point(625, 168);
            this.keyButton43.Name = "keyButton43";
            this.keyButton43.Size = new System.Drawing.Size(54, 55);
            this.keyButton43.TabIndex = 51;
            this.keyButton43.Toggle = false;
            // 
            // keyButton44
            // 
            this.keyButton44.Alternate = false;
            this.keyButton44.BackColor = System.Drawing.Color.Black;
            this.keyButton44.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton44.ImageDown")));
            this.keyButton44.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton44.ImageUp")));
            this.keyButton44.KeyIsDown = false;
            this.keyButton44.Line1 = ">";
            this.keyButton44.Line2 = ".";
            this.keyButton44.LineAlternate1 = ">";
            this.keyButton44.LineAlternate2 = ".";
            this.keyButton44.Location = new System.Drawing.Point(571, 168);
            this.keyButton44.Name = "keyButton44";
            this.keyButton44.Size = new System.Drawing.Size(54, 55);
            this.keyButton44.TabIndex = 50;
            this.keyButton44.Toggle = false;
            // 
            // keyButton45
            // 
            this.keyButton45.Alternate = false;
            this.keyButton45.BackColor = System.Drawing.Color.Black;
            this.keyButton45.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton45.ImageDown")));
            this.keyButton45.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton45.ImageUp")));
            this.keyButton45.KeyIsDown = false;
            this.keyButton45.Line1 = "<";
            this.keyButton45.Line2 = ",";
            this.keyButton45.LineAlternate1 = "<";
            this.keyButton45.LineAlternate2 = ",";
            this.keyButton45.Location = new System.Drawing.Point(517, 168);
            this.keyButton45.Name = "keyButton45";
            this.keyButton45.Size = new System.Drawing.Size(54, 55);
            this.keyButton45.TabIndex = 49;
            this.keyButton45.Toggle = false;
            // 
            // keyButton46
            // 
            this.keyButton46.Alternate = false;
            this.keyButton46.BackColor = System.Drawing.Color.Black;
            this.keyButton46.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton46.ImageDown")));
            this.keyButton46.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton46.ImageUp")));
            this.keyButton46.KeyIsDown = false;
            this.keyButton46.Line1 = "M";
            this.keyButton46.Line2 = "";
            this.keyButton46.LineAlternate1 = "M";
            this.keyButton46.LineAlternate2 = "";
            this.keyButton46.Location = new System.Drawing.Point(463, 168);
            this.keyButton46.Name = "keyButton46";
            this.keyButton46.Size = new System.Drawing.Size(54, 55);
            this.keyButton46.TabIndex = 48;
            this.keyButton46.Toggle = false;
            // 
            // keyButton47
            // 
            this.keyButton47.Alternate = false;
            this.keyButton47.BackColor = System.Drawing.Color.Black;
            this.keyButton47.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton47.ImageDown")));
            this.keyButton47.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton47.ImageUp")));
            this.keyButton47.KeyIsDown = false;
            this.keyButton47.Line1 = "N";
            this.keyButton47.Line2 = "";
            this.keyButton47.LineAlternate1 = "N";
            this.keyButton47.LineAlternate2 = "";
            this.keyButton47.Location = new System.Drawing.Point(409, 168);
            this.keyButton47.Name = "keyButton47";
            this.keyButton47.Size = new System.Drawing.Size(54, 55);
            this.keyButton47.TabIndex = 47;
            this.keyButton47.Toggle = false;
            // 
            // keyButton48
            // 
            this.keyButton48.Alternate = false;
            this.keyButton48.BackColor = System.Drawing.Color.Black;
            this.keyButton48.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton48.ImageDown")));
            this.keyButton48.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton48.ImageUp")));
            this.keyButton48.KeyIsDown = false;
            this.keyButton48.Line1 = "B";
            this.keyButton48.Line2 = "";
            this.keyButton48.LineAlternate1 = "B";
            this.keyButton48.LineAlternate2 = "";
            this.keyButton48.Location = new System.Drawing.Point(355, 168);
            this.keyButton48.Name = "keyButton48";
            this.keyButton48.Size = new System.Drawing.Size(54, 55);
            this.keyButton48.TabIndex = 46;
            this.keyButton48.Toggle = false;
            // 
            // keyButton49
            // 
            this.keyButton49.Alternate = false;
            this.keyButton49.BackColor = System.Drawing.Color.Black;
            this.keyButton49.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton49.ImageDown")));
            this.keyButton49.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton49.ImageUp")));
            this.keyButton49.KeyIsDown = false;
            this.keyButton49.Line1 = "V";
            this.keyButton49.Line2 = "";
            this.keyButton49.LineAlternate1 = "V";
            this.keyButton49.LineAlternate2 = "";
            this.keyButton49.Location = new System.Drawing.Point(301, 168);
            this.keyButton49.Name = "keyButton49";
            this.keyButton49.Size = new System.Drawing.Size(54, 55);
            this.keyButton49.TabIndex = 45;
            this.keyButton49.Toggle = false;
            // 
            // keyButton50
            // 
            this.keyButton50.Alternate = false;
            this.keyButton50.BackColor = System.Drawing.Color.Black;
            this.keyButton50.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton50.ImageDown")));
            this.keyButton50.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton50.ImageUp")));
            this.keyButton50.KeyIsDown = false;
            this.keyButton50.Line1 = "C";
            this.keyButton50.Line2 = "";
            this.keyButton50.LineAlternate1 = "C";
            this.keyButton50.LineAlternate2 = "";
            this.keyButton50.Location = new System.Drawing.Point(247, 168);
            this.keyButton50.Name = "keyButton50";
            this.keyButton50.Size = new System.Drawing.Size(54, 55);
            this.keyButton50.TabIndex = 44;
            this.keyButton50.Toggle = false;
            // 
            // keyButton51
            // 
            this.keyButton51.Alternate = false;
            this.keyButton51.BackColor = System.Drawing.Color.Black;
            this.keyButton51.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton51.ImageDown")));
            this.keyButton51.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton51.ImageUp")));
            this.keyButton51.KeyIsDown = false;
            this.keyButton51.Line1 = "X";
            this.keyButton51.Line2 = "";
            this.keyButton51.LineAlternate1 = "X";
            this.keyButton51.LineAlternate2 = "";
            this.keyButton51.Location = new System.Drawing.Point(193, 168);
            this.keyButton51.Name = "keyButton51";
            this.keyButton51.Size = new System.Drawing.Size(54, 55);
            this.keyButton51.TabIndex = 43;
            this.keyButton51.Toggle = false;
            // 
            // keyButton52
            // 
            this.keyButton52.Alternate = false;
            this.keyButton52.BackColor = System.Drawing.Color.Black;
            this.keyButton52.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton52.ImageDown")));
            this.keyButton52.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton52.ImageUp")));
            this.keyButton52.KeyIsDown = false;
            this.keyButton52.Line1 = "Z";
            this.keyButton52.Line2 = "";
            this.keyButton52.LineAlternate1 = "Z";
            this.keyButton52.LineAlternate2 = "";
            this.keyButton52.Location = new System.Drawing.Point(139, 168);
            this.keyButton52.Name = "keyButton52";
            this.keyButton52.Size = new System.Drawing.Size(54, 55);
            this.keyButton52.TabIndex = 42;
            this.keyButton52.Toggle = false;
            // 
            // ShiftButtonLeft
            // 
            this.ShiftButtonLeft.Alternate = false;
            this.ShiftButtonLeft.BackColor = System.Drawing.Color.Black;
            this.ShiftButtonLeft.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.ShiftKey_Down;
            this.ShiftButtonLeft.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.ShiftKey_Up;
            this.ShiftButtonLeft.KeyIsDown = false;
            this.ShiftButtonLeft.Line1 = "Shift";
            this.ShiftButtonLeft.Line2 = "";
            this.ShiftButtonLeft.LineAlternate1 = "Shift";
            this.ShiftButtonLeft.LineAlternate2 = "";
            this.ShiftButtonLeft.Location = new System.Drawing.Point(3, 168);
            this.ShiftButtonLeft.Name = "ShiftButtonLeft";
            this.ShiftButtonLeft.Size = new System.Drawing.Size(136, 55);
            this.ShiftButtonLeft.TabIndex = 41;
            this.ShiftButtonLeft.Toggle = true;
            // 
            // keyButton41
            // 
            this.keyButton41.Alternate = false;
            this.keyButton41.BackColor = System.Drawing.Color.Black;
            this.keyButton41.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Down;
            this.keyButton41.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Up;
            this.keyButton41.KeyIsDown = false;
            this.keyButton41.Line1 = "Enter";
            this.keyButton41.Line2 = "";
            this.keyButton41.LineAlternate1 = "Enter";
            this.keyButton41.LineAlternate2 = "";
            this.keyButton41.Location = new System.Drawing.Point(706, 113);
            this.keyButton41.Name = "keyButton41";
            this.keyButton41.Size = new System.Drawing.Size(110, 55);
            this.keyButton41.TabIndex = 40;
            this.keyButton41.Toggle = false;
            // 
            // keyButton30
            // 
            this.keyButton30.Alternate = false;
            this.keyButton30.BackColor = System.Drawing.Color.Black;
            this.keyButton30.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton30.ImageDown")));
            this.keyButton30.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton30.ImageUp")));
            this.keyButton30.KeyIsDown = false;
            this.keyButton30.Line1 = "\"";
            this.keyButton30.Line2 = "\'";
            this.keyButton30.LineAlternate1 = "\"";
            this.keyButton30.LineAlternate2 = "\'";
            this.keyButton30.Location = new System.Drawing.Point(652, 113);
            this.keyButton30.Name = "keyButton30";
            this.keyButton30.Size = new System.Drawing.Size(54, 55);
            this.keyButton30.TabIndex = 39;
            this.keyButton30.Toggle = false;
            // 
            // keyButton31
            // 
            this.keyButton31.Alternate = false;
            this.keyButton31.BackColor = System.Drawing.Color.Black;
            this.keyButton31.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton31.ImageDown")));
            this.keyButton31.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton31.ImageUp")));
            this.keyButton31.KeyIsDown = false;
            this.keyButton31.Line1 = ":";
            this.keyButton31.Line2 = ";";
            this.keyButton31.LineAlternate1 = ":";
            this.keyButton31.LineAlternate2 = ";";
            this.keyButton31.Location = new System.Drawing.Point(598, 113);
            this.keyButton31.Name = "keyButton31";
            this.keyButton31.Size = new System.Drawing.Size(54, 55);
            this.keyButton31.TabIndex = 38;
            this.keyButton31.Toggle = false;
            // 
            // keyButton32
            // 
            this.keyButton32.Alternate = false;
            this.keyButton32.BackColor = System.Drawing.Color.Black;
            this.keyButton32.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton32.ImageDown")));
            this.keyButton32.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton32.ImageUp")));
            this.keyButton32.KeyIsDown = false;
            this.keyButton32.Line1 = "L";
            this.keyButton32.Line2 = "";
            this.keyButton32.LineAlternate1 = "L";
            this.keyButton32.LineAlternate2 = "";
            this.keyButton32.Location = new System.Drawing.Point(544, 113);
            this.keyButton32.Name = "keyButton32";
            this.keyButton32.Size = new System.Drawing.Size(54, 55);
            this.keyButton32.TabIndex = 37;
            this.keyButton32.Toggle = false;
            // 
            // keyButton33
            // 
            this.keyButton33.Alternate = false;
            this.keyButton33.BackColor = System.Drawing.Color.Black;
            this.keyButton33.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton33.ImageDown")));
            this.keyButton33.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton33.ImageUp")));
            this.keyButton33.KeyIsDown = false;
            this.keyButton33.Line1 = "K";
            this.keyButton33.Line2 = "";
            this.keyButton33.LineAlternate1 = "K";
            this.keyButton33.LineAlternate2 = "";
            this.keyButton33.Location = new System.Drawing.Point(490, 113);
            this.keyButton33.Name = "keyButton33";
            this.keyButton33.Size = new System.Drawing.Size(54, 55);
            this.keyButton33.TabIndex = 36;
            this.keyButton33.Toggle = false;
            // 
            // keyButton34
            // 
            this.keyButton34.Alternate = false;
            this.keyButton34.BackColor = System.Drawing.Color.Black;
            this.keyButton34.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton34.ImageDown")));
            this.keyButton34.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton34.ImageUp")));
            this.keyButton34.KeyIsDown = false;
            this.keyButton34.Line1 = "J";
            this.keyButton34.Line2 = "";
            this.keyButton34.LineAlternate1 = "J";
            this.keyButton34.LineAlternate2 = "";
            this.keyButton34.Location = new System.Drawing.Point(436, 113);
            this.keyButton34.Name = "keyButton34";
            this.keyButton34.Size = new System.Drawing.Size(54, 55);
            this.keyButton34.TabIndex = 35;
            this.keyButton34.Toggle = false;
            // 
            // keyButton35
            // 
            this.keyButton35.Alternate = false;
            this.keyButton35.BackColor = System.Drawing.Color.Black;
            this.keyButton35.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton35.ImageDown")));
            this.keyButton35.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton35.ImageUp")));
            this.keyButton35.KeyIsDown = false;
            this.keyButton35.Line1 = "H";
            this.keyButton35.Line2 = "";
            this.keyButton35.LineAlternate1 = "H";
            this.keyButton35.LineAlternate2 = "";
            this.keyButton35.Location = new System.Drawing.Point(382, 113);
            this.keyButton35.Name = "keyButton35";
            this.keyButton35.Size = new System.Drawing.Size(54, 55);
            this.keyButton35.TabIndex = 34;
            this.keyButton35.Toggle = false;
            // 
            // keyButton36
            // 
            this.keyButton36.Alternate = false;
            this.keyButton36.BackColor = System.Drawing.Color.Black;
            this.keyButton36.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton36.ImageDown")));
            this.keyButton36.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton36.ImageUp")));
            this.keyButton36.KeyIsDown = false;
            this.keyButton36.Line1 = "G";
            this.keyButton36.Line2 = "";
            this.keyButton36.LineAlternate1 = "G";
            this.keyButton36.LineAlternate2 = "";
            this.keyButton36.Location = new System.Drawing.Point(328, 113);
            this.keyButton36.Name = "keyButton36";
            this.keyButton36.Size = new System.Drawing.Size(54, 55);
            this.keyButton36.TabIndex = 33;
            this.keyButton36.Toggle = false;
            // 
            // keyButton37
            // 
            this.keyButton37.Alternate = false;
            this.keyButton37.BackColor = System.Drawing.Color.Black;
            this.keyButton37.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton37.ImageDown")));
            this.keyButton37.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton37.ImageUp")));
            this.keyButton37.KeyIsDown = false;
            this.keyButton37.Line1 = "F";
            this.keyButton37.Line2 = "";
            this.keyButton37.LineAlternate1 = "F";
            this.keyButton37.LineAlternate2 = "";
            this.keyButton37.Location = new System.Drawing.Point(274, 113);
            this.keyButton37.Name = "keyButton37";
            this.keyButton37.Size = new System.Drawing.Size(54, 55);
            this.keyButton37.TabIndex = 32;
            this.keyButton37.Toggle = false;
            // 
            // keyButton38
            // 
            this.keyButton38.Alternate = false;
            this.keyButton38.BackColor = System.Drawing.Color.Black;
            this.keyButton38.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton38.ImageDown")));
            this.keyButton38.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton38.ImageUp")));
            this.keyButton38.KeyIsDown = false;
            this.keyButton38.Line1 = "D";
            this.keyButton38.Line2 = "";
            this.keyButton38.LineAlternate1 = "D";
            this.keyButton38.LineAlternate2 = "";
            this.keyButton38.Location = new System.Drawing.Point(220, 113);
            this.keyButton38.Name = "keyButton38";
            this.keyButton38.Size = new System.Drawing.Size(54, 55);
            this.keyButton38.TabIndex = 31;
            this.keyButton38.Toggle = false;
            // 
            // keyButton39
            // 
            this.keyButton39.Alternate = false;
            this.keyButton39.BackColor = System.Drawing.Color.Black;
            this.keyButton39.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton39.ImageDown")));
            this.keyButton39.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton39.ImageUp")));
            this.keyButton39.KeyIsDown = false;
            this.keyButton39.Line1 = "S";
            this.keyButton39.Line2 = "";
            this.keyButton39.LineAlternate1 = "S";
            this.keyButton39.LineAlternate2 = "";
            this.keyButton39.Location = new System.Drawing.Point(166, 113);
            this.keyButton39.Name = "keyButton39";
            this.keyButton39.Size = new System.Drawing.Size(54, 55);
            this.keyButton39.TabIndex = 30;
            this.keyButton39.Toggle = false;
            // 
            // keyButton40
            // 
            this.keyButton40.Alternate = false;
            this.keyButton40.BackColor = System.Drawing.Color.Black;
            this.keyButton40.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton40.ImageDown")));
            this.keyButton40.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton40.ImageUp")));
            this.keyButton40.KeyIsDown = false;
            this.keyButton40.Line1 = "A";
            this.keyButton40.Line2 = "";
            this.keyButton40.LineAlternate1 = "A";
            this.keyButton40.LineAlternate2 = "";
            this.keyButton40.Location = new System.Drawing.Point(112, 113);
            this.keyButton40.Name = "keyButton40";
            this.keyButton40.Size = new System.Drawing.Size(54, 55);
            this.keyButton40.TabIndex = 29;
            this.keyButton40.Toggle = false;
            // 
            // CapsLockButton
            // 
            this.CapsLockButton.Alternate = false;
            this.CapsLockButton.BackColor = System.Drawing.Color.Black;
            this.CapsLockButton.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Down;
            this.CapsLockButton.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Up;
            this.CapsLockButton.KeyIsDown = false;
            this.CapsLockButton.Line1 = "Caps Lock";
            this.CapsLockButton.Line2 = "";
            this.CapsLockButton.LineAlternate1 = "Caps Lock";
            this.CapsLockButton.LineAlternate2 = "";
            this.CapsLockButton.Location = new System.Drawing.Point(3, 113);
            this.CapsLockButton.Name = "CapsLockButton";
            this.CapsLockButton.Size = new System.Drawing.Size(110, 55);
            this.CapsLockButton.TabIndex = 28;
            this.CapsLockButton.Toggle = true;
            // 
            // keyButton28
            // 
            this.keyButton28.Alternate = false;
            this.keyButton28.BackColor = System.Drawing.Color.Black;
            this.keyButton28.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.TabKey_Down;
            this.keyButton28.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.TabKey_Up;
            this.keyButton28.KeyIsDown = false;
            this.keyButton28.Line1 = "";
            this.keyButton28.Line2 = "";
            this.keyButton28.LineAlternate1 = "";
            this.keyButton28.LineAlternate2 = "";
            this.keyButton28.Location = new System.Drawing.Point(732, 58);
            this.keyButton28.Name = "keyButton28";
            this.keyButton28.Size = new System.Drawing.Size(81, 55);
            this.keyButton28.TabIndex = 27;
            this.keyButton28.Toggle = false;
            // 
            // keyButton27
            // 
            this.keyButton27.Alternate = false;
            this.keyButton27.BackColor = System.Drawing.Color.Black;
            this.keyButton27.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Down;
            this.keyButton27.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.BackSpcKey_Up;
            this.keyButton27.KeyIsDown = false;
            this.keyButton27.Line1 = "<- Back";
            this.keyButton27.Line2 = "";
            this.keyButton27.LineAlternate1 = "<- Back";
            this.keyButton27.LineAlternate2 = "";
            this.keyButton27.Location = new System.Drawing.Point(705, 3);
            this.keyButton27.Name = "keyButton27";
            this.keyButton27.Size = new System.Drawing.Size(110, 55);
            this.keyButton27.TabIndex = 26;
            this.keyButton27.Toggle = false;
            // 
            // keyButton26
            // 
            this.keyButton26.Alternate = false;
            this.keyButton26.BackColor = System.Drawing.Color.Black;
            this.keyButton26.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton26.ImageDown")));
            this.keyButton26.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton26.ImageUp")));
            this.keyButton26.KeyIsDown = false;
            this.keyButton26.Line1 = "}";
            this.keyButton26.Line2 = "]";
            this.keyButton26.LineAlternate1 = "}";
            this.keyButton26.LineAlternate2 = "]";
            this.keyButton26.Location = new System.Drawing.Point(678, 58);
            this.keyButton26.Name = "keyButton26";
            this.keyButton26.Size = new System.Drawing.Size(54, 55);
            this.keyButton26.TabIndex = 25;
            this.keyButton26.Toggle = false;
            // 
            // keyButton25
            // 
            this.keyButton25.Alternate = false;
            this.keyButton25.BackColor = System.Drawing.Color.Black;
            this.keyButton25.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton25.ImageDown")));
            this.keyButton25.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton25.ImageUp")));
            this.keyButton25.KeyIsDown = false;
            this.keyButton25.Line1 = "{";
            this.keyButton25.Line2 = "[";
            this.keyButton25.LineAlternate1 = "{";
            this.keyButton25.LineAlternate2 = "[";
            this.keyButton25.Location = new System.Drawing.Point(624, 58);
            this.keyButton25.Name = "keyButton25";
            this.keyButton25.Size = new System.Drawing.Size(54, 55);
            this.keyButton25.TabIndex = 24;
            this.keyButton25.Toggle = false;
            // 
            // keyButton24
            // 
            this.keyButton24.Alternate = false;
            this.keyButton24.BackColor = System.Drawing.Color.Black;
            this.keyButton24.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton24.ImageDown")));
            this.keyButton24.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton24.ImageUp")));
            this.keyButton24.KeyIsDown = false;
            this.keyButton24.Line1 = "P";
            this.keyButton24.Line2 = "";
            this.keyButton24.LineAlternate1 = "P";
            this.keyButton24.LineAlternate2 = "";
            this.keyButton24.Location = new System.Drawing.Point(570, 58);
            this.keyButton24.Name = "keyButton24";
            this.keyButton24.Size = new System.Drawing.Size(54, 55);
            this.keyButton24.TabIndex = 23;
            this.keyButton24.Toggle = false;
            // 
            // keyButton23
            // 
            this.keyButton23.Alternate = false;
            this.keyButton23.BackColor = System.Drawing.Color.Black;
            this.keyButton23.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton23.ImageDown")));
            this.keyButton23.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton23.ImageUp")));
            this.keyButton23.KeyIsDown = false;
            this.keyButton23.Line1 = "O";
            this.keyButton23.Line2 = "";
            this.keyButton23.LineAlternate1 = "O";
            this.keyButton23.LineAlternate2 = "";
            this.keyButton23.Location = new System.Drawing.Point(516, 58);
            this.keyButton23.Name = "keyButton23";
            this.keyButton23.Size = new System.Drawing.Size(54, 55);
            this.keyButton23.TabIndex = 22;
            this.keyButton23.Toggle = false;
            // 
            // keyButton22
            // 
            this.keyButton22.Alternate = false;
            this.keyButton22.BackColor = System.Drawing.Color.Black;
            this.keyButton22.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton22.ImageDown")));
            this.keyButton22.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton22.ImageUp")));
            this.keyButton22.KeyIsDown = false;
            this.keyButton22.Line1 = "I";
            this.keyButton22.Line2 = "";
            this.keyButton22.LineAlternate1 = "I";
            this.keyButton22.LineAlternate2 = "";
            this.keyButton22.Location = new System.Drawing.Point(462, 58);
            this.keyButton22.Name = "keyButton22";
            this.keyButton22.Size = new System.Drawing.Size(54, 55);
            this.keyButton22.TabIndex = 21;
            this.keyButton22.Toggle = false;
            // 
            // keyButton21
            // 
            this.keyButton21.Alternate = false;
            this.keyButton21.BackColor = System.Drawing.Color.Black;
            this.keyButton21.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton21.ImageDown")));
            this.keyButton21.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton21.ImageUp")));
            this.keyButton21.KeyIsDown = false;
            this.keyButton21.Line1 = "U";
            this.keyButton21.Line2 = "";
            this.keyButton21.LineAlternate1 = "U";
            this.keyButton21.LineAlternate2 = "";
            this.keyButton21.Location = new System.Drawing.Point(408, 58);
            this.keyButton21.Name = "keyButton21";
            this.keyButton21.Size = new System.Drawing.Size(54, 55);
            this.keyButton21.TabIndex = 20;
            this.keyButton21.Toggle = false;
            // 
            // keyButton20
            // 
            this.keyButton20.Alternate = false;
            this.keyButton20.BackColor = System.Drawing.Color.Black;
            this.keyButton20.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton20.ImageDown")));
            this.keyButton20.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton20.ImageUp")));
            this.keyButton20.KeyIsDown = false;
            this.keyButton20.Line1 = "Y";
            this.keyButton20.Line2 = "";
            this.keyButton20.LineAlternate1 = "Y";
            this.keyButton20.LineAlternate2 = "";
            this.keyButton20.Location = new System.Drawing.Point(354, 58);
            this.keyButton20.Name = "keyButton20";
            this.keyButton20.Size = new System.Drawing.Size(54, 55);
            this.keyButton20.TabIndex = 19;
            this.keyButton20.Toggle = false;
            // 
            // keyButton19
            // 
            this.keyButton19.Alternate = false;
            this.keyButton19.BackColor = System.Drawing.Color.Black;
            this.keyButton19.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton19.ImageDown")));
            this.keyButton19.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton19.ImageUp")));
            this.keyButton19.KeyIsDown = false;
            this.keyButton19.Line1 = "T";
            this.keyButton19.Line2 = "";
            this.keyButton19.LineAlternate1 = "T";
            this.keyButton19.LineAlternate2 = "";
            this.keyButton19.Location = new System.Drawing.Point(300, 58);
            this.keyButton19.Name = "keyButton19";
            this.keyButton19.Size = new System.Drawing.Size(54, 55);
            this.keyButton19.TabIndex = 18;
            this.keyButton19.Toggle = false;
            // 
            // keyButton18
            // 
            this.keyButton18.Alternate = false;
            this.keyButton18.BackColor = System.Drawing.Color.Black;
            this.keyButton18.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton18.ImageDown")));
            this.keyButton18.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton18.ImageUp")));
            this.keyButton18.KeyIsDown = false;
            this.keyButton18.Line1 = "R";
            this.keyButton18.Line2 = "";
            this.keyButton18.LineAlternate1 = "R";
            this.keyButton18.LineAlternate2 = "";
            this.keyButton18.Location = new System.Drawing.Point(246, 58);
            this.keyButton18.Name = "keyButton18";
            this.keyButton18.Size = new System.Drawing.Size(54, 55);
            this.keyButton18.TabIndex = 17;
            this.keyButton18.Toggle = false;
            // 
            // keyButton17
            // 
            this.keyButton17.Alternate = false;
            this.keyButton17.BackColor = System.Drawing.Color.Black;
            this.keyButton17.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton17.ImageDown")));
            this.keyButton17.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton17.ImageUp")));
            this.keyButton17.KeyIsDown = false;
            this.keyButton17.Line1 = "E";
            this.keyButton17.Line2 = "";
            this.keyButton17.LineAlternate1 = "E";
            this.keyButton17.LineAlternate2 = "";
            this.keyButton17.Location = new System.Drawing.Point(192, 58);
            this.keyButton17.Name = "keyButton17";
            this.keyButton17.Size = new System.Drawing.Size(54, 55);
            this.keyButton17.TabIndex = 16;
            this.keyButton17.Toggle = false;
            // 
            // keyButton16
            // 
            this.keyButton16.Alternate = false;
            this.keyButton16.BackColor = System.Drawing.Color.Black;
            this.keyButton16.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton16.ImageDown")));
            this.keyButton16.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton16.ImageUp")));
            this.keyButton16.KeyIsDown = false;
            this.keyButton16.Line1 = "W";
            this.keyButton16.Line2 = "";
            this.keyButton16.LineAlternate1 = "W";
            this.keyButton16.LineAlternate2 = "";
            this.keyButton16.Location = new System.Drawing.Point(138, 58);
            this.keyButton16.Name = "keyButton16";
            this.keyButton16.Size = new System.Drawing.Size(54, 55);
            this.keyButton16.TabIndex = 15;
            this.keyButton16.Toggle = false;
            // 
            // keyButton15
            // 
            this.keyButton15.Alternate = false;
            this.keyButton15.BackColor = System.Drawing.Color.Black;
            this.keyButton15.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton15.ImageDown")));
            this.keyButton15.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton15.ImageUp")));
            this.keyButton15.KeyIsDown = false;
            this.keyButton15.Line1 = "Q";
            this.keyButton15.Line2 = "";
            this.keyButton15.LineAlternate1 = "Q";
            this.keyButton15.LineAlternate2 = "";
            this.keyButton15.Location = new System.Drawing.Point(84, 58);
            this.keyButton15.Name = "keyButton15";
            this.keyButton15.Size = new System.Drawing.Size(54, 55);
            this.keyButton15.TabIndex = 14;
            this.keyButton15.Toggle = false;
            // 
            // keyButton14
            // 
            this.keyButton14.Alternate = false;
            this.keyButton14.BackColor = System.Drawing.Color.Black;
            this.keyButton14.ImageDown = global::TouchscreenKeyboard2.Properties.Resources.TabKey_Down;
            this.keyButton14.ImageUp = global::TouchscreenKeyboard2.Properties.Resources.TabKey_Up;
            this.keyButton14.KeyIsDown = false;
            this.keyButton14.Line1 = "";
            this.keyButton14.Line2 = "";
            this.keyButton14.LineAlternate1 = "";
            this.keyButton14.LineAlternate2 = "";
            this.keyButton14.Location = new System.Drawing.Point(3, 58);
            this.keyButton14.Name = "keyButton14";
            this.keyButton14.Size = new System.Drawing.Size(81, 55);
            this.keyButton14.TabIndex = 13;
            this.keyButton14.Toggle = false;
            // 
            // keyButton13
            // 
            this.keyButton13.Alternate = false;
            this.keyButton13.BackColor = System.Drawing.Color.Black;
            this.keyButton13.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton13.ImageDown")));
            this.keyButton13.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton13.ImageUp")));
            this.keyButton13.KeyIsDown = false;
            this.keyButton13.Line1 = "+";
            this.keyButton13.Line2 = "=";
            this.keyButton13.LineAlternate1 = "+";
            this.keyButton13.LineAlternate2 = "=";
            this.keyButton13.Location = new System.Drawing.Point(651, 3);
            this.keyButton13.Name = "keyButton13";
            this.keyButton13.Size = new System.Drawing.Size(54, 55);
            this.keyButton13.TabIndex = 12;
            this.keyButton13.Toggle = false;
            // 
            // keyButton12
            // 
            this.keyButton12.Alternate = false;
            this.keyButton12.BackColor = System.Drawing.Color.Black;
            this.keyButton12.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton12.ImageDown")));
            this.keyButton12.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton12.ImageUp")));
            this.keyButton12.KeyIsDown = false;
            this.keyButton12.Line1 = "_";
            this.keyButton12.Line2 = "-";
            this.keyButton12.LineAlternate1 = "_";
            this.keyButton12.LineAlternate2 = "-";
            this.keyButton12.Location = new System.Drawing.Point(597, 3);
            this.keyButton12.Name = "keyButton12";
            this.keyButton12.Size = new System.Drawing.Size(54, 55);
            this.keyButton12.TabIndex = 11;
            this.keyButton12.Toggle = false;
            // 
            // keyButton11
            // 
            this.keyButton11.Alternate = false;
            this.keyButton11.BackColor = System.Drawing.Color.Black;
            this.keyButton11.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton11.ImageDown")));
            this.keyButton11.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton11.ImageUp")));
            this.keyButton11.KeyIsDown = false;
            this.keyButton11.Line1 = ")";
            this.keyButton11.Line2 = "0";
            this.keyButton11.LineAlternate1 = ")";
            this.keyButton11.LineAlternate2 = "0";
            this.keyButton11.Location = new System.Drawing.Point(543, 3);
            this.keyButton11.Name = "keyButton11";
            this.keyButton11.Size = new System.Drawing.Size(54, 55);
            this.keyButton11.TabIndex = 10;
            this.keyButton11.Toggle = false;
            // 
            // keyButton10
            // 
            this.keyButton10.Alternate = false;
            this.keyButton10.BackColor = System.Drawing.Color.Black;
            this.keyButton10.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton10.ImageDown")));
            this.keyButton10.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton10.ImageUp")));
            this.keyButton10.KeyIsDown = false;
            this.keyButton10.Line1 = "(";
            this.keyButton10.Line2 = "9";
            this.keyButton10.LineAlternate1 = "(";
            this.keyButton10.LineAlternate2 = "9";
            this.keyButton10.Location = new System.Drawing.Point(489, 3);
            this.keyButton10.Name = "keyButton10";
            this.keyButton10.Size = new System.Drawing.Size(54, 55);
            this.keyButton10.TabIndex = 9;
            this.keyButton10.Toggle = false;
            // 
            // keyButton9
            // 
            this.keyButton9.Alternate = false;
            this.keyButton9.BackColor = System.Drawing.Color.Black;
            this.keyButton9.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton9.ImageDown")));
            this.keyButton9.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton9.ImageUp")));
            this.keyButton9.KeyIsDown = false;
            this.keyButton9.Line1 = "*";
            this.keyButton9.Line2 = "8";
            this.keyButton9.LineAlternate1 = "*";
            this.keyButton9.LineAlternate2 = "8";
            this.keyButton9.Location = new System.Drawing.Point(435, 3);
            this.keyButton9.Name = "keyButton9";
            this.keyButton9.Size = new System.Drawing.Size(54, 55);
            this.keyButton9.TabIndex = 8;
            this.keyButton9.Toggle = false;
            // 
            // keyButton8
            // 
            this.keyButton8.Alternate = false;
            this.keyButton8.BackColor = System.Drawing.Color.Black;
            this.keyButton8.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton8.ImageDown")));
            this.keyButton8.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton8.ImageUp")));
            this.keyButton8.KeyIsDown = false;
            this.keyButton8.Line1 = "&";
            this.keyButton8.Line2 = "7";
            this.keyButton8.LineAlternate1 = "&";
            this.keyButton8.LineAlternate2 = "7";
            this.keyButton8.Location = new System.Drawing.Point(381, 3);
            this.keyButton8.Name = "keyButton8";
            this.keyButton8.Size = new System.Drawing.Size(54, 55);
            this.keyButton8.TabIndex = 7;
            this.keyButton8.Toggle = false;
            // 
            // keyButton7
            // 
            this.keyButton7.Alternate = false;
            this.keyButton7.BackColor = System.Drawing.Color.Black;
            this.keyButton7.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton7.ImageDown")));
            this.keyButton7.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton7.ImageUp")));
            this.keyButton7.KeyIsDown = false;
            this.keyButton7.Line1 = "^";
            this.keyButton7.Line2 = "6";
            this.keyButton7.LineAlternate1 = "^";
            this.keyButton7.LineAlternate2 = "6";
            this.keyButton7.Location = new System.Drawing.Point(327, 3);
            this.keyButton7.Name = "keyButton7";
            this.keyButton7.Size = new System.Drawing.Size(54, 55);
            this.keyButton7.TabIndex = 6;
            this.keyButton7.Toggle = false;
            // 
            // keyButton6
            // 
            this.keyButton6.Alternate = false;
            this.keyButton6.BackColor = System.Drawing.Color.Black;
            this.keyButton6.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton6.ImageDown")));
            this.keyButton6.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton6.ImageUp")));
            this.keyButton6.KeyIsDown = false;
            this.keyButton6.Line1 = "%";
            this.keyButton6.Line2 = "5";
            this.keyButton6.LineAlternate1 = "%";
            this.keyButton6.LineAlternate2 = "5";
            this.keyButton6.Location = new System.Drawing.Point(273, 3);
            this.keyButton6.Name = "keyButton6";
            this.keyButton6.Size = new System.Drawing.Size(54, 55);
            this.keyButton6.TabIndex = 5;
            this.keyButton6.Toggle = false;
            // 
            // keyButton5
            // 
            this.keyButton5.Alternate = false;
            this.keyButton5.BackColor = System.Drawing.Color.Black;
            this.keyButton5.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton5.ImageDown")));
            this.keyButton5.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton5.ImageUp")));
            this.keyButton5.KeyIsDown = false;
            this.keyButton5.Line1 = "$";
            this.keyButton5.Line2 = "4";
            this.keyButton5.LineAlternate1 = "$";
            this.keyButton5.LineAlternate2 = "4";
            this.keyButton5.Location = new System.Drawing.Point(219, 3);
            this.keyButton5.Name = "keyButton5";
            this.keyButton5.Size = new System.Drawing.Size(54, 55);
            this.keyButton5.TabIndex = 4;
            this.keyButton5.Toggle = false;
            // 
            // keyButton4
            // 
            this.keyButton4.Alternate = false;
            this.keyButton4.BackColor = System.Drawing.Color.Black;
            this.keyButton4.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton4.ImageDown")));
            this.keyButton4.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton4.ImageUp")));
            this.keyButton4.KeyIsDown = false;
            this.keyButton4.Line1 = "#";
            this.keyButton4.Line2 = "3";
            this.keyButton4.LineAlternate1 = "#";
            this.keyButton4.LineAlternate2 = "3";
            this.keyButton4.Location = new System.Drawing.Point(165, 3);
            this.keyButton4.Name = "keyButton4";
            this.keyButton4.Size = new System.Drawing.Size(54, 55);
            this.keyButton4.TabIndex = 3;
            this.keyButton4.Toggle = false;
            // 
            // keyButton3
            // 
            this.keyButton3.Alternate = false;
            this.keyButton3.BackColor = System.Drawing.Color.Black;
            this.keyButton3.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton3.ImageDown")));
            this.keyButton3.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton3.ImageUp")));
            this.keyButton3.KeyIsDown = false;
            this.keyButton3.Line1 = "@";
            this.keyButton3.Line2 = "2";
            this.keyButton3.LineAlternate1 = "@";
            this.keyButton3.LineAlternate2 = "2";
            this.keyButton3.Location = new System.Drawing.Point(111, 3);
            this.keyButton3.Name = "keyButton3";
            this.keyButton3.Size = new System.Drawing.Size(54, 55);
            this.keyButton3.TabIndex = 2;
            this.keyButton3.Toggle = false;
            // 
            // keyButton2
            // 
            this.keyButton2.Alternate = false;
            this.keyButton2.BackColor = System.Drawing.Color.Black;
            this.keyButton2.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton2.ImageDown")));
            this.keyButton2.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton2.ImageUp")));
            this.keyButton2.KeyIsDown = false;
            this.keyButton2.Line1 = "!";
            this.keyButton2.Line2 = "1";
            this.keyButton2.LineAlternate1 = "!";
            this.keyButton2.LineAlternate2 = "1";
            this.keyButton2.Location = new System.Drawing.Point(57, 3);
            this.keyButton2.Name = "keyButton2";
            this.keyButton2.Size = new System.Drawing.Size(54, 55);
            this.keyButton2.TabIndex = 1;
            this.keyButton2.Toggle = false;
            // 
            // keyButton1
            // 
            this.keyButton1.Alternate = false;
            this.keyButton1.BackColor = System.Drawing.Color.Black;
            this.keyButton1.ImageDown = ((System.Drawing.Image)(resources.GetObject("keyButton1.ImageDown")));
            this.keyButton1.ImageUp = ((System.Drawing.Image)(resources.GetObject("keyButton1.ImageUp")));
            this.keyButton1.KeyIsDown = false;
            this.keyButton1.Line1 = "~";
            this.keyButton1.Line2 = "`";
            this.keyButton1.LineAlternate1 = "~";
            this.keyButton1.LineAlternate2 = "`";
            this.keyButton1.Location = new System.Drawing.Point(3, 3);
            this.keyButton1.Name = "keyButton1";
            this.keyButton1.Size = new System.Drawing.Size(54, 55);
            this.keyButton1.TabIndex = 0;
            this.keyButton1.Toggle = false;
            // 
            // Keyboard
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.NumLockButton);
            this.Controls.Add(this.keyButton65);
            this.Controls.Add(this.keyButton64);
            this.Controls.Add(this.keyButton61);
            this.Controls.Add(this.keyButton62);
            this.Controls.Add(this.keyButton63);
            this.Controls.Add(this.keyButton58);
            this.Controls.Add(this.keyButton59);
            this.Controls.Add(this.keyButton60);
            this.Controls.Add(this.keyButton57);
            this.Controls.Add(this.keyButton56);
            this.Controls.Add(this.keyButton55);
            this.Controls.Add(this.keyButton54);
            this.Controls.Add(this.ShiftButtonRight);
            this.Controls.Add(this.keyButton43);
            this.Controls.Add(this.keyButton44);
            this.Controls.Add(this.keyButton45);
            this.Controls.Add(this.keyButton46);
            this.Controls.Add(this.keyButton47);
            this.Controls.Add(this.keyButton48);
            this.Controls.Add(this.keyButton49);
            this.Controls.Add(this.keyButton50);
            this.Controls.Add(this.keyButton51);
            this.Controls.Add(this.keyButton52);
            this.Controls.Add(this.ShiftButtonLeft);
            this.Controls.Add(this.keyButton41);
            this.Controls.Add(this.keyButton30);
            this.Controls.Add(this.keyButton31);
            this.Controls.Add(this.keyButton32);
            this.Controls.Add(this.keyButton33);
            this.Controls.Add(this.keyButton34);
            this.Controls.Add(this.keyButton35);
            this.Controls.Add(this.keyButton36);
            this.Controls.Add(this.keyButton37);
            this.Controls.Add(this.keyButton38);
            this.Controls.Add(this.keyButton39);
            this.Controls.Add(this.keyButton40);
            this.Controls.Add(this.CapsLockButton);
            this.Controls.Add(this.keyButton28);
            this.Controls.Add(this.keyButton27);
            this.Controls.Add(this.keyButton26);
            this.Controls.Add(this.keyButton25);
            this.Controls.Add(this.keyButton24);
            this.Controls.Add(this.keyButton23);
            this.Controls.Add(this.keyButton22);
            this.Controls.Add(this.keyButton21);
            this.Controls.Add(this.keyButton20);
            this.Controls.Add(this.keyButton19);
            this.Controls.Add(this.keyButton18);
            this.Controls.Add(this.keyButton17);
            this.Controls.Add(this.keyButton16);
            this.Controls.Add(this.keyButton15);
            this.Controls.Add(this.keyButton14);
            this.Controls.Add(this.keyButton13);
            this.Controls.Add(this.keyButton12);
            this.Controls.Add(this.keyButton11);
            this.Controls.Add(this.keyButton10);
            this.Controls.Add(this.keyButton9);
            this.Controls.Add(this.keyButton8);
            this.Controls.Add(this.keyButton7);
            this.Controls.Add(this.keyButton6);
            this.Controls.Add(this.keyButton5);
            this.Controls.Add(this.keyButton4);
            this.Controls.Add(this.keyButton3);
            this.Controls.Add(this.keyButton2);
            this.Controls.Add(this.keyButton1);
            this.Name = "Keyboard";
            this.Size = new System.Drawing.Size(993, 282);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Keyboard_Paint);
            this.ResumeLayout(false);

        }

        #endregion

        private KeyButton NumLockButton;
        private KeyButton keyButton65;
        private KeyButton keyButton64;
        private KeyButton keyButton61;
        private KeyButton keyButton62;
        private KeyButton keyButton63;
        private KeyButton keyButton58;
        private KeyButton keyButton59;
        private KeyButton keyButton60;
        private KeyButton keyButton57;
        private KeyButton keyButton56;
        private KeyButton keyButton55;
        private KeyButton keyButton54;
        private KeyButton ShiftButtonRight;
        private KeyButton keyButton43;
        private KeyButton keyButton44;
        private KeyButton keyButton45;
        private KeyButton keyButton46;
        private KeyButton keyButton47;
        private KeyButton keyButton48;
        private KeyButton keyButton49;
        private KeyButton keyButton50;
        private KeyButton keyButton51;
        private KeyButton keyButton52;
        private KeyButton ShiftButtonLeft;
        private KeyButton keyButton41;
        private KeyButton keyButton30;
        private KeyButton keyButton31;
        private KeyButton keyButton32;
        private KeyButton keyButton33;
        private KeyButton keyButton34;
        private KeyButton keyButton35;
        private KeyButton keyButton36;
        private KeyButton keyButton37;
        private KeyButton keyButton38;
        private KeyButton keyButton39;
        private KeyButton keyButton40;
        private KeyButton CapsLockButton;
        private KeyButton keyButton28;
        private KeyButton keyButton27;
        private KeyButton keyButton26;
        private KeyButton keyButton25;
        private KeyButton keyButton24;
        private KeyButton keyButton23;
        private KeyButton keyButton22;
        private KeyButton keyButton21;
        private KeyButton keyButton20;
        private KeyButton keyButton19;
        private KeyButton keyButton18;
        private KeyButton keyButton17;
        private KeyButton keyButton16;
        private KeyButton keyButton15;
        private KeyButton keyButton14;
        private KeyButton keyButton13;
        private KeyButton keyButton12;
        private KeyButton keyButton11;
        private KeyButton keyButton10;
        private KeyButton keyButton9;
        private KeyButton keyButton8;
        private KeyButton keyButton7;
        private KeyButton keyButton6;
        private KeyButton keyButton5;
        private KeyButton keyButton4;
        private KeyButton keyButton3;
        private KeyButton keyButton2;
        private KeyButton keyButton1;

    }
}
