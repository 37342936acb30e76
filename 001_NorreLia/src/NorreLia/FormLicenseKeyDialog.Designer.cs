namespace NorreLia
{
    partial class FormLicenseKeyDialog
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
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelStatusValue = new System.Windows.Forms.Label();
            this.labelTrialDays = new System.Windows.Forms.Label();
            this.labelKey = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.labelBusinessName = new System.Windows.Forms.Label();
            this.textBoxBusinessName = new System.Windows.Forms.TextBox();
            this.labelGivenName = new System.Windows.Forms.Label();
            this.textBoxGivenName = new System.Windows.Forms.TextBox();
            this.labelFamilyName = new System.Windows.Forms.Label();
            this.textBoxFamilyName = new System.Windows.Forms.TextBox();
            this.labelEMail = new System.Windows.Forms.Label();
            this.textBoxEMail = new System.Windows.Forms.TextBox();
            this.labelCountry = new System.Windows.Forms.Label();
            this.comboBoxCountry = new System.Windows.Forms.ComboBox();
            this.labelState = new System.Windows.Forms.Label();
            this.comboBoxState = new System.Windows.Forms.ComboBox();
            this.checkBoxUpdatesAndOffers = new System.Windows.Forms.CheckBox();
            this.buttonActivate = new System.Windows.Forms.Button();
            this.buttonStartTrial = new System.Windows.Forms.Button();
            this.buttonSaveRequestFile = new System.Windows.Forms.Button();
            this.buttonLoadLicenseFile = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelStatus.Location = new System.Drawing.Point(12, 15);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(130, 20);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.Text = "STATUS:";
            this.labelStatusValue.Location = new System.Drawing.Point(150, 15);
            this.labelStatusValue.Name = "labelStatusValue";
            this.labelStatusValue.Size = new System.Drawing.Size(150, 20);
            this.labelStatusValue.TabIndex = 1;
            this.labelStatusValue.Text = "";
            this.labelTrialDays.Location = new System.Drawing.Point(310, 15);
            this.labelTrialDays.Name = "labelTrialDays";
            this.labelTrialDays.Size = new System.Drawing.Size(200, 20);
            this.labelTrialDays.TabIndex = 2;
            this.labelTrialDays.Text = "";
            this.labelKey.Location = new System.Drawing.Point(12, 48);
            this.labelKey.Name = "labelKey";
            this.labelKey.Size = new System.Drawing.Size(130, 20);
            this.labelKey.TabIndex = 3;
            this.labelKey.Text = "KEY:";
            this.textBoxKey.Location = new System.Drawing.Point(150, 45);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(360, 22);
            this.textBoxKey.TabIndex = 4;
            this.labelBusinessName.Location = new System.Drawing.Point(12, 78);
            this.labelBusinessName.Name = "labelBusinessName";
            this.labelBusinessName.Size = new System.Drawing.Size(130, 20);
            this.labelBusinessName.TabIndex = 5;
            this.labelBusinessName.Text = "BUSINESS_NAME:";
            this.textBoxBusinessName.Location = new System.Drawing.Point(150, 75);
            this.textBoxBusinessName.Name = "textBoxBusinessName";
            this.textBoxBusinessName.Size = new System.Drawing.Size(360, 22);
            this.textBoxBusinessName.TabIndex = 6;
            this.labelGivenName.Location = new System.Drawing.Point(12, 108);
            this.labelGivenName.Name = "labelGivenName";
            this.labelGivenName.Size = new System.Drawing.Size(130, 20);
            this.labelGivenName.TabIndex = 7;
            this.labelGivenName.Text = "GIVEN_NAME:";
            this.textBoxGivenName.Location = new System.Drawing.Point(150, 105);
            this.textBoxGivenName.Name = "textBoxGivenName";
            this.textBoxGivenName.Size = new System.Drawing.Size(360, 22);
            this.textBoxGivenName.TabIndex = 8;
            this.labelFamilyName.Location = new System.Drawing.Point(12, 138);
            this.labelFamilyName.Name = "labelFamilyName";
            this.labelFamilyName.Size = new System.Drawing.Size(130, 20);
            this.labelFamilyName.TabIndex = 9;
            this.labelFamilyName.Text = "FAMILY_NAME:";
            this.textBoxFamilyName.Location = new System.Drawing.Point(150, 135);
            this.textBoxFamilyName.Name = "textBoxFamilyName";
            this.textBoxFamilyName.Size = new System.Drawing.Size(360, 22);
            this.textBoxFamilyName.TabIndex = 10;
            this.labelEMail.Location = new System.Drawing.Point(12, 168);
            this.labelEMail.Name = "labelEMail";
            this.labelEMail.Size = new System.Drawing.Size(130, 20);
            this.labelEMail.TabIndex = 11;
            this.labelEMail.Text = "EMAIL:";
            this.textBoxEMail.Location = new System.Drawing.Point(150, 165);
            this.textBoxEMail.Name = "textBoxEMail";
            this.textBoxEMail.Size = new System.Drawing.Size(360, 22);
            this.textBoxEMail.TabIndex = 12;
            this.labelCountry.Location = new System.Drawing.Point(12, 198);
            this.labelCountry.Name = "labelCountry";
            this.labelCountry.Size = new System.Drawing.Size(130, 20);
            this.labelCountry.TabIndex = 13;
            this.labelCountry.Text = "COUNTRY:";
            this.comboBoxCountry.Location = new System.Drawing.Point(150, 195);
            this.comboBoxCountry.Name = "comboBoxCountry";
            this.comboBoxCountry.Size = new System.Drawing.Size(360, 22);
            this.comboBoxCountry.TabIndex = 14;
            this.labelState.Location = new System.Drawing.Point(12, 228);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(130, 20);
            this.labelState.TabIndex = 15;
            this.labelState.Text = "STATE:";
            this.comboBoxState.Location = new System.Drawing.Point(150, 225);
            this.comboBoxState.Name = "comboBoxState";
            this.comboBoxState.Size = new System.Drawing.Size(360, 22);
            this.comboBoxState.TabIndex = 16;
            this.checkBoxUpdatesAndOffers.AutoSize = true;
            this.checkBoxUpdatesAndOffers.Location = new System.Drawing.Point(150, 255);
            this.checkBoxUpdatesAndOffers.Name = "checkBoxUpdatesAndOffers";
            this.checkBoxUpdatesAndOffers.TabIndex = 17;
            this.checkBoxUpdatesAndOffers.Text = "UPDATES_AND_OFFERS";
            this.checkBoxUpdatesAndOffers.UseVisualStyleBackColor = true;
            this.buttonActivate.Location = new System.Drawing.Point(12, 295);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(96, 30);
            this.buttonActivate.TabIndex = 18;
            this.buttonActivate.Text = "ACTIVATE";
            this.buttonActivate.UseVisualStyleBackColor = true;
            this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
            this.buttonStartTrial.Location = new System.Drawing.Point(114, 295);
            this.buttonStartTrial.Name = "buttonStartTrial";
            this.buttonStartTrial.Size = new System.Drawing.Size(96, 30);
            this.buttonStartTrial.TabIndex = 19;
            this.buttonStartTrial.Text = "START_TRIAL";
            this.buttonStartTrial.UseVisualStyleBackColor = true;
            this.buttonStartTrial.Click += new System.EventHandler(this.buttonStartTrial_Click);
            this.buttonSaveRequestFile.Location = new System.Drawing.Point(216, 295);
            this.buttonSaveRequestFile.Name = "buttonSaveRequestFile";
            this.buttonSaveRequestFile.Size = new System.Drawing.Size(96, 30);
            this.buttonSaveRequestFile.TabIndex = 20;
            this.buttonSaveRequestFile.Text = "SAVE_REQUEST_FILE";
            this.buttonSaveRequestFile.UseVisualStyleBackColor = true;
            this.buttonSaveRequestFile.Click += new System.EventHandler(this.buttonSaveRequestFile_Click);
            this.buttonLoadLicenseFile.Location = new System.Drawing.Point(318, 295);
            this.buttonLoadLicenseFile.Name = "buttonLoadLicenseFile";
            this.buttonLoadLicenseFile.Size = new System.Drawing.Size(96, 30);
            this.buttonLoadLicenseFile.TabIndex = 21;
            this.buttonLoadLicenseFile.Text = "LOAD_LICENSE_FILE";
            this.buttonLoadLicenseFile.UseVisualStyleBackColor = true;
            this.buttonLoadLicenseFile.Click += new System.EventHandler(this.buttonLoadLicenseFile_Click);
            this.buttonCancel.Location = new System.Drawing.Point(420, 295);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(96, 30);
            this.buttonCancel.TabIndex = 22;
            this.buttonCancel.Text = "CANCEL";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.No;
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelStatusValue);
            this.Controls.Add(this.labelTrialDays);
            this.Controls.Add(this.labelKey);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.labelBusinessName);
            this.Controls.Add(this.textBoxBusinessName);
            this.Controls.Add(this.labelGivenName);
            this.Controls.Add(this.textBoxGivenName);
            this.Controls.Add(this.labelFamilyName);
            this.Controls.Add(this.textBoxFamilyName);
            this.Controls.Add(this.labelEMail);
            this.Controls.Add(this.textBoxEMail);
            this.Controls.Add(this.labelCountry);
            this.Controls.Add(this.comboBoxCountry);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.comboBoxState);
            this.Controls.Add(this.checkBoxUpdatesAndOffers);
            this.Controls.Add(this.buttonActivate);
            this.Controls.Add(this.buttonStartTrial);
            this.Controls.Add(this.buttonSaveRequestFile);
            this.Controls.Add(this.buttonLoadLicenseFile);
            this.Controls.Add(this.buttonCancel);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(530, 337);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLicenseKeyDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LICENSE_KEY";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelStatusValue;
        private System.Windows.Forms.Label labelTrialDays;
        private System.Windows.Forms.Label labelKey;
        private System.Windows.Forms.Label labelBusinessName;
        private System.Windows.Forms.Label labelGivenName;
        private System.Windows.Forms.Label labelFamilyName;
        private System.Windows.Forms.Label labelEMail;
        private System.Windows.Forms.Label labelCountry;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.TextBox textBoxKey;
        private System.Windows.Forms.TextBox textBoxBusinessName;
        private System.Windows.Forms.TextBox textBoxGivenName;
        private System.Windows.Forms.TextBox textBoxFamilyName;
        private System.Windows.Forms.TextBox textBoxEMail;
        private System.Windows.Forms.ComboBox comboBoxCountry;
        private System.Windows.Forms.ComboBox comboBoxState;
        private System.Windows.Forms.CheckBox checkBoxUpdatesAndOffers;
        private System.Windows.Forms.Button buttonActivate;
        private System.Windows.Forms.Button buttonStartTrial;
        private System.Windows.Forms.Button buttonSaveRequestFile;
        private System.Windows.Forms.Button buttonLoadLicenseFile;
        private System.Windows.Forms.Button buttonCancel;
    }
}
