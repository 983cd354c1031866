namespace SOAP3.Controls
{
    partial class CManageBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.txtModifier = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.dgSelectedDiagnosis = new System.Windows.Forms.DataGridView();
            this.SelectedDiagnosis = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SelectedDiagnosisDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SelectedICD9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SelectedICD10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtICD9 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtDiagnosis = new System.Windows.Forms.TextBox();
            this.btnAddDiagnosis = new System.Windows.Forms.Button();
            this.dgDiagnosis = new System.Windows.Forms.DataGridView();
            this.AvailableDiagnosis = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnDirection = new System.Windows.Forms.Button();
            this.lblDirection = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer( this.components );
            this.txtSnomed = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnSearchSnomed = new System.Windows.Forms.Button();
            this.txtICD10 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkShowDeleted = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgSelectedDiagnosis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgDiagnosis)).BeginInit();
            this.SuspendLayout();
            // 
            // txtModifier
            // 
            this.txtModifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.txtModifier.Location = new System.Drawing.Point(749, 555);
            this.txtModifier.Name = "txtModifier";
            this.txtModifier.Size = new System.Drawing.Size(82, 20);
            this.txtModifier.TabIndex = 87;
            this.txtModifier.Visible = false;
            this.txtModifier.TextChanged += new System.EventHandler(this.Diagnosis_TextChanged);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(746, 534);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 13);
            this.label3.TabIndex = 99;
            this.label3.Text = "Modifier";
            this.label3.Visible = false;
            // 
            // dgSelectedDiagnosis
            // 
            this.dgSelectedDiagnosis.AllowUserToAddRows = false;
            this.dgSelectedDiagnosis.AllowUserToDeleteRows = false;
            this.dgSelectedDiagnosis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dgSelectedDiagnosis.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgSelectedDiagnosis.BackgroundColor = System.Drawing.Color.White;
            this.dgSelectedDiagnosis.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgSelectedDiagnosis.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgSelectedDiagnosis.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.SelectedDiagnosis,
            this.SelectedDiagnosisDescription,
            this.SelectedICD9,
            this.SelectedICD10} );
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSelectedDiagnosis.DefaultCellStyle = dataGridViewCellStyle1;
            this.dgSelectedDiagnosis.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgSelectedDiagnosis.Location = new System.Drawing.Point(355, 5);
            this.dgSelectedDiagnosis.MultiSelect = false;
            this.dgSelectedDiagnosis.Name = "dgSelectedDiagnosis";
            this.dgSelectedDiagnosis.RowHeadersVisible = false;
            this.dgSelectedDiagnosis.RowTemplate.Height = 20;
            this.dgSelectedDiagnosis.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSelectedDiagnosis.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgSelectedDiagnosis.Size = new System.Drawing.Size(302, 526);
            this.dgSelectedDiagnosis.TabIndex = 83;
            this.dgSelectedDiagnosis.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgSelectedDiagnosis_CellMouseClick);
            // 
            // SelectedDiagnosis
            // 
            this.SelectedDiagnosis.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.SelectedDiagnosis.FillWeight = 1F;
            this.SelectedDiagnosis.Name = "SelectedDiagnosis";
            this.SelectedDiagnosis.Width = 20;
            // 
            // SelectedDiagnosisDescription
            // 
            this.SelectedDiagnosisDescription.FillWeight = 143.5028F;
            this.SelectedDiagnosisDescription.HeaderText = "Selected Diagnosis";
            this.SelectedDiagnosisDescription.Name = "SelectedDiagnosisDescription";
            // 
            // SelectedICD9
            // 
            this.SelectedICD9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.SelectedICD9.FillWeight = 56.49717F;
            this.SelectedICD9.HeaderText = "ICD9";
            this.SelectedICD9.Name = "SelectedICD9";
            this.SelectedICD9.Width = 50;
            // 
            // SelectedICD10
            // 
            this.SelectedICD10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.SelectedICD10.FillWeight = 56F;
            this.SelectedICD10.HeaderText = "ICD10";
            this.SelectedICD10.Name = "SelectedICD10";
            this.SelectedICD10.Width = 50;
            // 
            // txtICD9
            // 
            this.txtICD9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.txtICD9.Location = new System.Drawing.Point(663, 555);
            this.txtICD9.Name = "txtICD9";
            this.txtICD9.Size = new System.Drawing.Size(82, 20);
            this.txtICD9.TabIndex = 86;
            this.txtICD9.TextChanged += new System.EventHandler(this.Diagnosis_TextChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(660, 534);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 98;
            this.label1.Text = "ICD9";
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(352, 534);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 97;
            this.label6.Text = "Description";
            // 
            // txtDiagnosis
            // 
            this.txtDiagnosis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.txtDiagnosis.Location = new System.Drawing.Point(355, 555);
            this.txtDiagnosis.Name = "txtDiagnosis";
            this.txtDiagnosis.Size = new System.Drawing.Size(302, 20);
            this.txtDiagnosis.TabIndex = 85;
            this.txtDiagnosis.TextChanged += new System.EventHandler(this.Diagnosis_TextChanged);
            // 
            // btnAddDiagnosis
            // 
            this.btnAddDiagnosis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.btnAddDiagnosis.Location = new System.Drawing.Point(837, 553);
            this.btnAddDiagnosis.Name = "btnAddDiagnosis";
            this.btnAddDiagnosis.Size = new System.Drawing.Size(60, 23);
            this.btnAddDiagnosis.TabIndex = 88;
            this.btnAddDiagnosis.Text = "Add";
            this.btnAddDiagnosis.UseVisualStyleBackColor = true;
            this.btnAddDiagnosis.Click += new System.EventHandler(this.btnAddDiagnosis_Click);
            // 
            // dgDiagnosis
            // 
            this.dgDiagnosis.AllowUserToAddRows = false;
            this.dgDiagnosis.AllowUserToDeleteRows = false;
            this.dgDiagnosis.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgDiagnosis.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgDiagnosis.BackgroundColor = System.Drawing.Color.White;
            this.dgDiagnosis.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dgDiagnosis.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgDiagnosis.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.AvailableDiagnosis} );
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font( "Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgDiagnosis.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgDiagnosis.Location = new System.Drawing.Point(661, 5);
            this.dgDiagnosis.MultiSelect = false;
            this.dgDiagnosis.Name = "dgDiagnosis";
            this.dgDiagnosis.RowHeadersVisible = false;
            this.dgDiagnosis.RowTemplate.Height = 20;
            this.dgDiagnosis.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgDiagnosis.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgDiagnosis.Size = new System.Drawing.Size(302, 526);
            this.dgDiagnosis.TabIndex = 84;
            this.dgDiagnosis.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgDiagnosis_CellMouseClick);
            this.dgDiagnosis.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler( this.dgDiagnosis_CellValueChanged );
            // 
            // AvailableDiagnosis
            // 
            this.AvailableDiagnosis.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.AvailableDiagnosis.FillWeight = 1F;
            this.AvailableDiagnosis.Name = "AvailableDiagnosis";
            this.AvailableDiagnosis.Width = 20;
            // 
            // btnDirection
            // 
            this.btnDirection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.btnDirection.Location = new System.Drawing.Point(355, 603);
            this.btnDirection.Name = "btnDirection";
            this.btnDirection.Size = new System.Drawing.Size(75, 23);
            this.btnDirection.TabIndex = 93;
            this.btnDirection.Text = "Direction";
            this.btnDirection.UseVisualStyleBackColor = true;
            this.btnDirection.Click += new System.EventHandler(this.btnDirection_Click);
            // 
            // lblDirection
            // 
            this.lblDirection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.lblDirection.AutoSize = true;
            this.lblDirection.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.lblDirection.Location = new System.Drawing.Point(436, 603);
            this.lblDirection.Name = "lblDirection";
            this.lblDirection.Size = new System.Drawing.Size(357, 20);
            this.lblDirection.TabIndex = 96;
            this.lblDirection.Text = "Select Diagnosis and Plans for the Selected Area";
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.btnSave.Location = new System.Drawing.Point(904, 606);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 94;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // txtSnomed
            // 
            this.txtSnomed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.txtSnomed.Location = new System.Drawing.Point(489, 581);
            this.txtSnomed.Name = "txtSnomed";
            this.txtSnomed.Size = new System.Drawing.Size(125, 20);
            this.txtSnomed.TabIndex = 100;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(437, 584);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 101;
            this.label2.Text = "Snomed";
            // 
            // btnSearchSnomed
            // 
            this.btnSearchSnomed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.btnSearchSnomed.Location = new System.Drawing.Point(837, 579);
            this.btnSearchSnomed.Name = "btnSearchSnomed";
            this.btnSearchSnomed.Size = new System.Drawing.Size(60, 23);
            this.btnSearchSnomed.TabIndex = 102;
            this.btnSearchSnomed.Text = "Lookup";
            this.btnSearchSnomed.UseVisualStyleBackColor = true;
            this.btnSearchSnomed.Click += new System.EventHandler(this.btnSearchSnomed_Click);
            // 
            // txtICD10
            // 
            this.txtICD10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.txtICD10.Location = new System.Drawing.Point(663, 581);
            this.txtICD10.Name = "txtICD10";
            this.txtICD10.Size = new System.Drawing.Size(82, 20);
            this.txtICD10.TabIndex = 103;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(620, 584);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(37, 13);
            this.label4.TabIndex = 104;
            this.label4.Text = "ICD10";
            // 
            // chkShowDeleted
            // 
            this.chkShowDeleted.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.chkShowDeleted.AutoSize = true;
            this.chkShowDeleted.Location = new System.Drawing.Point(870, 533);
            this.chkShowDeleted.Name = "chkShowDeleted";
            this.chkShowDeleted.Size = new System.Drawing.Size(93, 17);
            this.chkShowDeleted.TabIndex = 105;
            this.chkShowDeleted.Text = "Show Deleted";
            this.chkShowDeleted.UseVisualStyleBackColor = true;
            this.chkShowDeleted.CheckedChanged += new System.EventHandler( this.chkShowDeleted_CheckedChanged );
            // 
            // CManageBase
            // 
            this.Controls.Add( this.chkShowDeleted );
            this.Controls.Add( this.txtICD10 );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.btnSearchSnomed );
            this.Controls.Add( this.txtSnomed );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.txtModifier );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.dgSelectedDiagnosis );
            this.Controls.Add( this.txtICD9 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.txtDiagnosis );
            this.Controls.Add( this.btnAddDiagnosis );
            this.Controls.Add( this.dgDiagnosis );
            this.Controls.Add( this.btnDirection );
            this.Controls.Add( this.lblDirection );
            this.Controls.Add( this.btnSave );
            this.Name = "CManageBase";
            this.Size = new System.Drawing.Size( 982, 632 );
            this.Load += new System.EventHandler( this.CManageBase_Load );
            ( (System.ComponentModel.ISupportInitialize)( this.dgSelectedDiagnosis ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.dgDiagnosis ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion


        internal System.Windows.Forms.DataGridView dgSelectedDiagnosis;
        internal System.Windows.Forms.DataGridView dgDiagnosis;
        private System.Windows.Forms.DataGridViewCheckBoxColumn AvailableDiagnosis;
        private System.Windows.Forms.DataGridViewCheckBoxColumn SelectedDiagnosis;
        private System.Windows.Forms.DataGridViewTextBoxColumn SelectedDiagnosisDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn SelectedICD9;
        private System.Windows.Forms.DataGridViewTextBoxColumn SelectedICD10;
        private System.Windows.Forms.TextBox txtModifier;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtICD9;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtDiagnosis;
        private System.Windows.Forms.Button btnAddDiagnosis;
        private System.Windows.Forms.CheckBox chkShowDeleted;
        private System.Windows.Forms.Button btnDirection;
        private System.Windows.Forms.Label lblDirection;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TextBox txtSnomed;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSearchSnomed;
        private System.Windows.Forms.TextBox txtICD10;
        private System.Windows.Forms.Label label4;
    }
}
