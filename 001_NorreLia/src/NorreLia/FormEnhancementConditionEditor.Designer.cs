namespace NorreLia
{
    partial class FormEnhancementConditionEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEnhancementConditionEditor));
            this.dataGridViewTriggerParameters = new System.Windows.Forms.DataGridView();
            this.comboBoxSelectTrigger = new System.Windows.Forms.ComboBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.checkBoxNot = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTriggerParameters)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewTriggerParameters
            // 
            this.dataGridViewTriggerParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewTriggerParameters.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewTriggerParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTriggerParameters.GridColor = System.Drawing.SystemColors.ButtonFace;
            this.dataGridViewTriggerParameters.Location = new System.Drawing.Point(12, 47);
            this.dataGridViewTriggerParameters.Name = "dataGridViewTriggerParameters";
            this.dataGridViewTriggerParameters.RowHeadersWidth = 51;
            this.dataGridViewTriggerParameters.RowTemplate.Height = 24;
            this.dataGridViewTriggerParameters.Size = new System.Drawing.Size(653, 218);
            this.dataGridViewTriggerParameters.TabIndex = 33;
            this.dataGridViewTriggerParameters.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTriggerParameters_CellDoubleClick);
            this.dataGridViewTriggerParameters.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewTriggerParameters_EditingControlShowing);
            // 
            // comboBoxSelectTrigger
            // 
            this.comboBoxSelectTrigger.FormattingEnabled = true;
            this.comboBoxSelectTrigger.Location = new System.Drawing.Point(12, 12);
            this.comboBoxSelectTrigger.Name = "comboBoxSelectTrigger";
            this.comboBoxSelectTrigger.Size = new System.Drawing.Size(389, 24);
            this.comboBoxSelectTrigger.TabIndex = 31;
            this.comboBoxSelectTrigger.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectTrigger_SelectedIndexChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(565, 271);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(100, 30);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 38;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(459, 271);
            this.buttonOk.MinimumSize = new System.Drawing.Size(100, 30);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(100, 30);
            this.buttonOk.TabIndex = 37;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // checkBoxNot
            // 
            this.checkBoxNot.AutoSize = true;
            this.checkBoxNot.Location = new System.Drawing.Point(413, 16);
            this.checkBoxNot.Name = "checkBoxNot";
            this.checkBoxNot.Size = new System.Drawing.Size(58, 20);
            this.checkBoxNot.TabIndex = 39;
            this.checkBoxNot.Text = "NOT";
            this.checkBoxNot.UseVisualStyleBackColor = true;
            // 
            // FormEnhancementConditionEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 315);
            this.Controls.Add(this.checkBoxNot);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.dataGridViewTriggerParameters);
            this.Controls.Add(this.comboBoxSelectTrigger);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEnhancementConditionEditor";
            this.Text = "CONDITION_EDITOR";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTriggerParameters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView dataGridViewTriggerParameters;
        private System.Windows.Forms.ComboBox comboBoxSelectTrigger;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.CheckBox checkBoxNot;
    }
}
