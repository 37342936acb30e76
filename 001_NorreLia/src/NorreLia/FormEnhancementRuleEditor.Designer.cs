namespace NorreLia
{
    partial class FormEnhancementRuleEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEnhancementRuleEditor));
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxRuleName = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupBoxAction = new CustomGroupBox();
            this.richTextBoxInstructions = new System.Windows.Forms.RichTextBox();
            this.labelInstructions = new System.Windows.Forms.Label();
            this.panelModifyText = new System.Windows.Forms.Panel();
            this.buttonSelectColor = new System.Windows.Forms.Button();
            this.checkBoxUseWildcards = new System.Windows.Forms.CheckBox();
            this.comboBoxFonts = new System.Windows.Forms.ComboBox();
            this.textBoxParameter2 = new System.Windows.Forms.TextBox();
            this.textBoxParameter1 = new System.Windows.Forms.TextBox();
            this.labelParameter2 = new System.Windows.Forms.Label();
            this.labelParameter1 = new System.Windows.Forms.Label();
            this.panelInsertImage = new System.Windows.Forms.Panel();
            this.buttonLibrary = new System.Windows.Forms.Button();
            this.buttonSelectImageFile = new System.Windows.Forms.Button();
            this.textBoxImageFileName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.radioButtonBackground = new System.Windows.Forms.RadioButton();
            this.radioButtonBottom = new System.Windows.Forms.RadioButton();
            this.radioButtonTop = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxActions = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.pictureBoxActionImage = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxAction.SuspendLayout();
            this.panelModifyText.SuspendLayout();
            this.panelInsertImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionImage)).BeginInit();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(18, 28);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(92, 16);
            this.label7.TabIndex = 36;
            this.label7.Text = "RULE_NAME:";
            // 
            // textBoxRuleName
            // 
            this.textBoxRuleName.Location = new System.Drawing.Point(118, 25);
            this.textBoxRuleName.Name = "textBoxRuleName";
            this.textBoxRuleName.Size = new System.Drawing.Size(276, 22);
            this.textBoxRuleName.TabIndex = 35;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(637, 282);
            this.buttonCancel.MinimumSize = new System.Drawing.Size(100, 30);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 40;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(531, 282);
            this.buttonOk.MinimumSize = new System.Drawing.Size(100, 30);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(100, 30);
            this.buttonOk.TabIndex = 39;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // groupBoxAction
            // 
            this.groupBoxAction.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxAction.BorderColor = System.Drawing.SystemColors.ControlText;
            this.groupBoxAction.BorderWidth = 1;
            this.groupBoxAction.Controls.Add(this.richTextBoxInstructions);
            this.groupBoxAction.Controls.Add(this.labelInstructions);
            this.groupBoxAction.Controls.Add(this.panelModifyText);
            this.groupBoxAction.Controls.Add(this.panelInsertImage);
            this.groupBoxAction.Controls.Add(this.comboBoxActions);
            this.groupBoxAction.Controls.Add(this.label3);
            this.groupBoxAction.Controls.Add(this.pictureBoxActionImage);
            this.groupBoxAction.Controls.Add(this.label1);
            this.groupBoxAction.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupBoxAction.Location = new System.Drawing.Point(21, 69);
            this.groupBoxAction.Name = "groupBoxAction";
            this.groupBoxAction.NoBorder = false;
            this.groupBoxAction.Size = new System.Drawing.Size(714, 202);
            this.groupBoxAction.TabIndex = 37;
            this.groupBoxAction.TabStop = false;
            this.groupBoxAction.Text = "ACTION";
            // 
            // richTextBoxInstructions
            // 
            this.richTextBoxInstructions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxInstructions.Location = new System.Drawing.Point(122, 147);
            this.richTextBoxInstructions.Name = "richTextBoxInstructions";
            this.richTextBoxInstructions.ReadOnly = true;
            this.richTextBoxInstructions.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.richTextBoxInstructions.Size = new System.Drawing.Size(586, 46);
            this.richTextBoxInstructions.TabIndex = 11;
            this.richTextBoxInstructions.Text = "";
            // 
            // labelInstructions
            // 
            this.labelInstructions.AutoSize = true;
            this.labelInstructions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelInstructions.Location = new System.Drawing.Point(7, 147);
            this.labelInstructions.Name = "labelInstructions";
            this.labelInstructions.Size = new System.Drawing.Size(102, 16);
            this.labelInstructions.TabIndex = 9;
            this.labelInstructions.Text = "INSTRUCTION:";
            // 
            // panelModifyText
            // 
            this.panelModifyText.Controls.Add(this.buttonSelectColor);
            this.panelModifyText.Controls.Add(this.checkBoxUseWildcards);
            this.panelModifyText.Controls.Add(this.comboBoxFonts);
            this.panelModifyText.Controls.Add(this.textBoxParameter2);
            this.panelModifyText.Controls.Add(this.textBoxParameter1);
            this.panelModifyText.Controls.Add(this.labelParameter2);
            this.panelModifyText.Controls.Add(this.labelParameter1);
            this.panelModifyText.Location = new System.Drawing.Point(5, 54);
            this.panelModifyText.Name = "panelModifyText";
            this.panelModifyText.Size = new System.Drawing.Size(635, 78);
            this.panelModifyText.TabIndex = 3;
            // 
            // buttonSelectColor
            // 
            this.buttonSelectColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonSelectColor.Location = new System.Drawing.Point(468, 43);
            this.buttonSelectColor.Name = "buttonSelectColor";
            this.buttonSelectColor.Size = new System.Drawing.Size(75, 25);
            this.buttonSelectColor.TabIndex = 6;
            this.buttonSelectColor.Text = "SELECT";
            this.buttonSelectColor.UseVisualStyleBackColor = true;
            this.buttonSelectColor.Click += new System.EventHandler(this.buttonSelectColor_Click);
            // 
            // checkBoxUseWildcards
            // 
            this.checkBoxUseWildcards.AutoSize = true;
            this.checkBoxUseWildcards.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxUseWildcards.Location = new System.Drawing.Point(471, 13);
            this.checkBoxUseWildcards.Name = "checkBoxUseWildcards";
            this.checkBoxUseWildcards.Size = new System.Drawing.Size(144, 20);
            this.checkBoxUseWildcards.TabIndex = 5;
            this.checkBoxUseWildcards.Text = "USE_WILDCARDS";
            this.checkBoxUseWildcards.UseVisualStyleBackColor = true;
            // 
            // comboBoxFonts
            // 
            this.comboBoxFonts.FormattingEnabled = true;
            this.comboBoxFonts.Location = new System.Drawing.Point(119, 43);
            this.comboBoxFonts.Name = "comboBoxFonts";
            this.comboBoxFonts.Size = new System.Drawing.Size(198, 24);
            this.comboBoxFonts.TabIndex = 4;
            // 
            // textBoxParameter2
            // 
            this.textBoxParameter2.Location = new System.Drawing.Point(117, 44);
            this.textBoxParameter2.Name = "textBoxParameter2";
            this.textBoxParameter2.ReadOnly = true;
            this.textBoxParameter2.Size = new System.Drawing.Size(345, 22);
            this.textBoxParameter2.TabIndex = 3;
            this.textBoxParameter2.DoubleClick += new System.EventHandler(this.textBoxParameter2_DoubleClick);
            // 
            // textBoxParameter1
            // 
            this.textBoxParameter1.Location = new System.Drawing.Point(119, 11);
            this.textBoxParameter1.Name = "textBoxParameter1";
            this.textBoxParameter1.Size = new System.Drawing.Size(343, 22);
            this.textBoxParameter1.TabIndex = 2;
            this.textBoxParameter1.Enter += new System.EventHandler(this.textBoxParameter1_Enter);
            // 
            // labelParameter2
            // 
            this.labelParameter2.AutoSize = true;
            this.labelParameter2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelParameter2.Location = new System.Drawing.Point(3, 47);
            this.labelParameter2.Name = "labelParameter2";
            this.labelParameter2.Size = new System.Drawing.Size(95, 16);
            this.labelParameter2.TabIndex = 1;
            this.labelParameter2.Text = "NEW_COLOR:";
            // 
            // labelParameter1
            // 
            this.labelParameter1.AutoSize = true;
            this.labelParameter1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelParameter1.Location = new System.Drawing.Point(3, 14);
            this.labelParameter1.Name = "labelParameter1";
            this.labelParameter1.Size = new System.Drawing.Size(93, 16);
            this.labelParameter1.TabIndex = 0;
            this.labelParameter1.Text = "WHAT_TEXT:";
            // 
            // panelInsertImage
            // 
            this.panelInsertImage.Controls.Add(this.buttonLibrary);
            this.panelInsertImage.Controls.Add(this.buttonSelectImageFile);
            this.panelInsertImage.Controls.Add(this.textBoxImageFileName);
            this.panelInsertImage.Controls.Add(this.label6);
            this.panelInsertImage.Controls.Add(this.label5);
            this.panelInsertImage.Controls.Add(this.radioButtonBackground);
            this.panelInsertImage.Controls.Add(this.radioButtonBottom);
            this.panelInsertImage.Controls.Add(this.radioButtonTop);
            this.panelInsertImage.Controls.Add(this.label4);
            this.panelInsertImage.Location = new System.Drawing.Point(5, 54);
            this.panelInsertImage.Name = "panelInsertImage";
            this.panelInsertImage.Size = new System.Drawing.Size(533, 75);
            this.panelInsertImage.TabIndex = 2;
            // 
            // buttonLibrary
            // 
            this.buttonLibrary.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonLibrary.Location = new System.Drawing.Point(452, 38);
            this.buttonLibrary.Name = "buttonLibrary";
            this.buttonLibrary.Size = new System.Drawing.Size(77, 29);
            this.buttonLibrary.TabIndex = 8;
            this.buttonLibrary.Text = "LIBRARY";
            this.buttonLibrary.UseVisualStyleBackColor = true;
            this.buttonLibrary.Click += new System.EventHandler(this.buttonLibrary_Click);
            // 
            // buttonSelectImageFile
            // 
            this.buttonSelectImageFile.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonSelectImageFile.Location = new System.Drawing.Point(375, 38);
            this.buttonSelectImageFile.Name = "buttonSelectImageFile";
            this.buttonSelectImageFile.Size = new System.Drawing.Size(75, 29);
            this.buttonSelectImageFile.TabIndex = 7;
            this.buttonSelectImageFile.Text = "SELECT";
            this.buttonSelectImageFile.UseVisualStyleBackColor = true;
            this.buttonSelectImageFile.Click += new System.EventHandler(this.buttonSelectImageFile_Click);
            // 
            // textBoxImageFileName
            // 
            this.textBoxImageFileName.Location = new System.Drawing.Point(117, 41);
            this.textBoxImageFileName.Name = "textBoxImageFileName";
            this.textBoxImageFileName.ReadOnly = true;
            this.textBoxImageFileName.Size = new System.Drawing.Size(252, 22);
            this.textBoxImageFileName.TabIndex = 6;
            this.textBoxImageFileName.DoubleClick += new System.EventHandler(this.textBoxImageFileName_DoubleClick);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(3, 44);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(86, 16);
            this.label6.TabIndex = 5;
            this.label6.Text = "IMAGE_FILE:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(226, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(0, 16);
            this.label5.TabIndex = 4;
            // 
            // radioButtonBackground
            // 
            this.radioButtonBackground.AutoSize = true;
            this.radioButtonBackground.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioButtonBackground.Location = new System.Drawing.Point(337, 10);
            this.radioButtonBackground.Name = "radioButtonBackground";
            this.radioButtonBackground.Size = new System.Drawing.Size(123, 20);
            this.radioButtonBackground.TabIndex = 3;
            this.radioButtonBackground.TabStop = true;
            this.radioButtonBackground.Text = "BACKGROUND";
            this.radioButtonBackground.UseVisualStyleBackColor = true;
            // 
            // radioButtonBottom
            // 
            this.radioButtonBottom.AutoSize = true;
            this.radioButtonBottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioButtonBottom.Location = new System.Drawing.Point(228, 10);
            this.radioButtonBottom.Name = "radioButtonBottom";
            this.radioButtonBottom.Size = new System.Drawing.Size(86, 20);
            this.radioButtonBottom.TabIndex = 2;
            this.radioButtonBottom.TabStop = true;
            this.radioButtonBottom.Text = "BOTTOM";
            this.radioButtonBottom.UseVisualStyleBackColor = true;
            // 
            // radioButtonTop
            // 
            this.radioButtonTop.AutoSize = true;
            this.radioButtonTop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioButtonTop.Location = new System.Drawing.Point(119, 10);
            this.radioButtonTop.Name = "radioButtonTop";
            this.radioButtonTop.Size = new System.Drawing.Size(56, 20);
            this.radioButtonTop.TabIndex = 1;
            this.radioButtonTop.TabStop = true;
            this.radioButtonTop.Text = "TOP";
            this.radioButtonTop.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(3, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(73, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "POSITION:";
            // 
            // comboBoxActions
            // 
            this.comboBoxActions.FormattingEnabled = true;
            this.comboBoxActions.Location = new System.Drawing.Point(76, 24);
            this.comboBoxActions.Name = "comboBoxActions";
            this.comboBoxActions.Size = new System.Drawing.Size(245, 24);
            this.comboBoxActions.TabIndex = 1;
            this.comboBoxActions.SelectedIndexChanged += new System.EventHandler(this.comboBoxActions_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(6, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "ACTION:";
            // 
            // pictureBoxActionImage
            // 
            this.pictureBoxActionImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxActionImage.Location = new System.Drawing.Point(545, 11);
            this.pictureBoxActionImage.Name = "pictureBoxActionImage";
            this.pictureBoxActionImage.Size = new System.Drawing.Size(164, 109);
            this.pictureBoxActionImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxActionImage.TabIndex = 8;
            this.pictureBoxActionImage.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(544, 120);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(167, 19);
            this.label1.TabIndex = 7;
            this.label1.Text = "www x hhh pixels";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormEnhancementRuleEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 321);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBoxRuleName);
            this.Controls.Add(this.groupBoxAction);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEnhancementRuleEditor";
            this.Text = "RULE_EDITOR";
            this.groupBoxAction.ResumeLayout(false);
            this.groupBoxAction.PerformLayout();
            this.panelModifyText.ResumeLayout(false);
            this.panelModifyText.PerformLayout();
            this.panelInsertImage.ResumeLayout(false);
            this.panelInsertImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxActionImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxRuleName;
        private CustomGroupBox groupBoxAction;
        private System.Windows.Forms.Label labelInstructions;
        private System.Windows.Forms.Panel panelModifyText;
        private System.Windows.Forms.Button buttonSelectColor;
        private System.Windows.Forms.CheckBox checkBoxUseWildcards;
        private System.Windows.Forms.ComboBox comboBoxFonts;
        private System.Windows.Forms.TextBox textBoxParameter2;
        private System.Windows.Forms.TextBox textBoxParameter1;
        private System.Windows.Forms.Label labelParameter2;
        private System.Windows.Forms.Label labelParameter1;
        private System.Windows.Forms.Panel panelInsertImage;
        private System.Windows.Forms.Button buttonSelectImageFile;
        private System.Windows.Forms.TextBox textBoxImageFileName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radioButtonBackground;
        private System.Windows.Forms.RadioButton radioButtonBottom;
        private System.Windows.Forms.RadioButton radioButtonTop;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxActions;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox pictureBoxActionImage;
        private System.Windows.Forms.RichTextBox richTextBoxInstructions;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonLibrary;
    }
}
