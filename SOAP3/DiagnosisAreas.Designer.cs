namespace SOAP3
{
    partial class DiagnosisAreas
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosisAreas));
            this.pbStick = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbStick)).BeginInit();
            this.SuspendLayout();
            // 
            // pbStick
            // 
            this.pbStick.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbStick.Image = ((System.Drawing.Image)(resources.GetObject("pbStick.Image")));
            this.pbStick.Location = new System.Drawing.Point(0, 0);
            this.pbStick.Name = "pbStick";
            this.pbStick.Size = new System.Drawing.Size(148, 544);
            this.pbStick.TabIndex = 46;
            this.pbStick.TabStop = false;
            // 
            // Areas
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pbStick);
            this.Name = "Areas";
            this.Size = new System.Drawing.Size(148, 544);
            this.Load += new System.EventHandler(this.Areas_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbStick)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pbStick;
    }
}
