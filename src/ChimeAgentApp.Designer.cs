namespace LaunchContextWindow
{
    partial class ChimeAgentApp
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
            this.settingsGroupBox = new System.Windows.Forms.GroupBox();
            this.serverLabel = new System.Windows.Forms.Label();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.serverButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.sizeLabel = new System.Windows.Forms.Label();
            this.sizeComboBox = new System.Windows.Forms.ComboBox();
            this.intervalLabel = new System.Windows.Forms.Label();
            this.intervalUpDown = new System.Windows.Forms.NumericUpDown();
            this.autoAcceptCheckBox = new System.Windows.Forms.CheckBox();
            this.useContextWindowCheckBox = new System.Windows.Forms.CheckBox();
            this.replacePromptCheckBox = new System.Windows.Forms.CheckBox();
            this.playSoundCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.intervalUpDown)).BeginInit();
            this.settingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // settingsGroupBox
            //
            this.settingsGroupBox.Controls.Add(this.serverLabel);
            this.settingsGroupBox.Controls.Add(this.serverTextBox);
            this.settingsGroupBox.Controls.Add(this.serverButton);
            this.settingsGroupBox.Controls.Add(this.statusLabel);
            this.settingsGroupBox.Controls.Add(this.sizeLabel);
            this.settingsGroupBox.Controls.Add(this.sizeComboBox);
            this.settingsGroupBox.Controls.Add(this.intervalLabel);
            this.settingsGroupBox.Controls.Add(this.intervalUpDown);
            this.settingsGroupBox.Controls.Add(this.autoAcceptCheckBox);
            this.settingsGroupBox.Controls.Add(this.useContextWindowCheckBox);
            this.settingsGroupBox.Controls.Add(this.replacePromptCheckBox);
            this.settingsGroupBox.Controls.Add(this.playSoundCheckBox);
            this.settingsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.settingsGroupBox.Name = "settingsGroupBox";
            this.settingsGroupBox.Size = new System.Drawing.Size(460, 290);
            this.settingsGroupBox.Text = "Settings";
            //
            // serverLabel
            //
            this.serverLabel.AutoSize = true;
            this.serverLabel.Location = new System.Drawing.Point(10, 28);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Text = "Chime server:";
            //
            // serverTextBox
            //
            this.serverTextBox.Location = new System.Drawing.Point(160, 25);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new System.Drawing.Size(200, 20);
            //
            // serverButton
            //
            this.serverButton.Location = new System.Drawing.Point(370, 23);
            this.serverButton.Name = "serverButton";
            this.serverButton.Size = new System.Drawing.Size(80, 24);
            this.serverButton.Text = "Check";
            this.serverButton.Click += new System.EventHandler(this.OnServerButtonClick);
            //
            // statusLabel
            //
            this.statusLabel.Location = new System.Drawing.Point(10, 52);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(440, 40);
            //
            // sizeLabel
            //
            this.sizeLabel.AutoSize = true;
            this.sizeLabel.Location = new System.Drawing.Point(10, 103);
            this.sizeLabel.Name = "sizeLabel";
            this.sizeLabel.Text = "Context window size:";
            //
            // sizeComboBox
            //
            this.sizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sizeComboBox.Location = new System.Drawing.Point(160, 100);
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.Size = new System.Drawing.Size(120, 21);
            this.sizeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSizeChanged);
            //
            // intervalLabel
            //
            this.intervalLabel.AutoSize = true;
            this.intervalLabel.Location = new System.Drawing.Point(10, 138);
            this.intervalLabel.Name = "intervalLabel";
            this.intervalLabel.Text = "Queue check interval (s):";
            //
            // intervalUpDown
            //
            this.intervalUpDown.Location = new System.Drawing.Point(160, 135);
            this.intervalUpDown.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.intervalUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.intervalUpDown.Name = "intervalUpDown";
            this.intervalUpDown.Size = new System.Drawing.Size(120, 20);
            this.intervalUpDown.ValueChanged += new System.EventHandler(this.OnIntervalChanged);
            //
            // autoAcceptCheckBox
            //
            this.autoAcceptCheckBox.AutoSize = true;
            this.autoAcceptCheckBox.Location = new System.Drawing.Point(10, 170);
            this.autoAcceptCheckBox.Name = "autoAcceptCheckBox";
            this.autoAcceptCheckBox.Text = "Auto-accept chats";
            this.autoAcceptCheckBox.CheckedChanged += new System.EventHandler(this.OnAutoAcceptChanged);
            //
            // useContextWindowCheckBox
            //
            this.useContextWindowCheckBox.AutoSize = true;
            this.useContextWindowCheckBox.Location = new System.Drawing.Point(10, 198);
            this.useContextWindowCheckBox.Name = "useContextWindowCheckBox";
            this.useContextWindowCheckBox.Text = "Use context window";
            this.useContextWindowCheckBox.CheckedChanged += new System.EventHandler(this.OnUseContextWindowChanged);
            //
            // replacePromptCheckBox
            //
            this.replacePromptCheckBox.AutoSize = true;
            this.replacePromptCheckBox.Location = new System.Drawing.Point(10, 226);
            this.replacePromptCheckBox.Name = "replacePromptCheckBox";
            this.replacePromptCheckBox.Text = "Replace prompt";
            this.replacePromptCheckBox.CheckedChanged += new System.EventHandler(this.OnReplacePromptChanged);
            //
            // playSoundCheckBox
            //
            this.playSoundCheckBox.AutoSize = true;
            this.playSoundCheckBox.Location = new System.Drawing.Point(10, 254);
            this.playSoundCheckBox.Name = "playSoundCheckBox";
            this.playSoundCheckBox.Text = "Play sound";
            this.playSoundCheckBox.CheckedChanged += new System.EventHandler(this.OnPlaySoundChanged);
            //
            // ChimeAgentApp
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 314);
            this.Controls.Add(this.settingsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ChimeAgentApp";
            this.Text = "Chime Agent Assist";
            ((System.ComponentModel.ISupportInitialize)(this.intervalUpDown)).EndInit();
            this.settingsGroupBox.ResumeLayout(false);
            this.settingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox settingsGroupBox;
        private System.Windows.Forms.Label serverLabel;
        private System.Windows.Forms.TextBox serverTextBox;
        private System.Windows.Forms.Button serverButton;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label sizeLabel;
        private System.Windows.Forms.ComboBox sizeComboBox;
        private System.Windows.Forms.Label intervalLabel;
        private System.Windows.Forms.NumericUpDown intervalUpDown;
        private System.Windows.Forms.CheckBox autoAcceptCheckBox;
        private System.Windows.Forms.CheckBox useContextWindowCheckBox;
        private System.Windows.Forms.CheckBox replacePromptCheckBox;
        private System.Windows.Forms.CheckBox playSoundCheckBox;
    }
}
