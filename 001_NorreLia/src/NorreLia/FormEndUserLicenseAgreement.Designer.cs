namespace NorreLia
{
    partial class FormEndUserLicenseAgreement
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.richTextBoxAgreement = new System.Windows.Forms.RichTextBox();
            this.buttonAgree = new System.Windows.Forms.Button();
            this.buttonDecline = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.richTextBoxAgreement.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxAgreement.Location = new System.Drawing.Point(12, 12);
            this.richTextBoxAgreement.Name = "richTextBoxAgreement";
            this.richTextBoxAgreement.ReadOnly = true;
            this.richTextBoxAgreement.Size = new System.Drawing.Size(560, 300);
            this.richTextBoxAgreement.TabIndex = 0;
            this.richTextBoxAgreement.Text = "";
            this.buttonAgree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAgree.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonAgree.Location = new System.Drawing.Point(356, 322);
            this.buttonAgree.Name = "buttonAgree";
            this.buttonAgree.Size = new System.Drawing.Size(100, 30);
            this.buttonAgree.TabIndex = 1;
            this.buttonAgree.Text = "I_AGREE";
            this.buttonAgree.UseVisualStyleBackColor = true;
            this.buttonDecline.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDecline.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonDecline.Location = new System.Drawing.Point(472, 322);
            this.buttonDecline.Name = "buttonDecline";
            this.buttonDecline.Size = new System.Drawing.Size(100, 30);
            this.buttonDecline.TabIndex = 2;
            this.buttonDecline.Text = "I_DECLINE";
            this.buttonDecline.UseVisualStyleBackColor = true;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.richTextBoxAgreement);
            this.Controls.Add(this.buttonAgree);
            this.Controls.Add(this.buttonDecline);
            this.MinimizeBox = false;
            this.Name = "FormEndUserLicenseAgreement";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "END_USER_LICENSE_AGREEMENT";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox richTextBoxAgreement;
        private System.Windows.Forms.Button buttonAgree;
        private System.Windows.Forms.Button buttonDecline;
    }
}
