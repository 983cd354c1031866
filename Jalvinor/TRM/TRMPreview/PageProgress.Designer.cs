namespace Jalvinor.TRM.TRMPreview
{
    partial class PageProgress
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageProgress));
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Pressing the Cancel button will cancel processing the fibers, not the generation " +
                    "of the report. ", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.UIToolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.lblMem = new System.Windows.Forms.Label();
            this.ultraGauge1 = new Infragistics.Win.UltraWinGauge.UltraGauge();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            resources.ApplyResources(ultraToolTipInfo1, "ultraToolTipInfo1");
            this.UIToolTipManager.SetUltraToolTip(this.btnCancel, ultraToolTipInfo1);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // appearance2
            // 
            resources.ApplyResources(appearance2, "appearance2");
            this.UIToolTipManager.Appearance = appearance2;
            this.UIToolTipManager.ContainingControl = this;
            this.UIToolTipManager.DisplayStyle = Infragistics.Win.ToolTipDisplayStyle.Office2007;
            // 
            // lblMem
            // 
            resources.ApplyResources(this.lblMem, "lblMem");
            this.lblMem.Name = "lblMem";
            // 
            // ultraGauge1
            // 
            resources.ApplyResources(this.ultraGauge1, "ultraGauge1");
            this.ultraGauge1.Name = "ultraGauge1";
            // 
            // PageProgress
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.ultraGauge1);
            this.Controls.Add(this.lblMem);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PageProgress";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PageProgress_MouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PageProgress_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager UIToolTipManager;
        private System.Windows.Forms.Label lblMem;
        private Infragistics.Win.UltraWinGauge.UltraGauge ultraGauge1;
    }
}
