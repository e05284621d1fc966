/*
 * A modal dialog that asks for a CSV file path and whether secret key data should be imported as
 * well. The caller reads FileName and ImportPrivateData after ShowDialog returns OK. Browse fills
 * the path box from a file picker, and Import closes the dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AuthLiteManagementUI {
    public class ImportCsvDialog : Form
    {
        private IContainer components;
        private TextBox fileName;
        private Label fileNameLabel;
        private Button browse;
        private Label label2;
        private CheckBox importSecrets;
        private GroupBox secretDataGroupBox;
        private Button cancelButton;
        private Button goButton;
        /// <summary>
        /// The same picker is reused on each Browse click. Its starting file name and csv filter
        /// are set in InitializeComponent.
        /// </summary>
        private OpenFileDialog importCSVFileDialog;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out all the controls. label2's text and the form icon come from the
        /// form's resources. Only browse, cancelButton and goButton get Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportCsvDialog));
            this.fileName = new TextBox();
            this.fileNameLabel = new Label();
            this.browse = new Button();
            this.label2 = new Label();
            this.importSecrets = new CheckBox();
            this.secretDataGroupBox = new GroupBox();
            this.cancelButton = new Button();
            this.goButton = new Button();
            this.importCSVFileDialog = new OpenFileDialog();
            this.secretDataGroupBox.SuspendLayout();
            base.SuspendLayout();
            this.fileName.Location = new Point(12, 0x17);
            this.fileName.Name = "fileName";
            this.fileName.Size = new Size(0x165, 20);
            this.fileName.TabIndex = 0;
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.Location = new Point(9, 7);
            this.fileNameLabel.Name = "fileNameLabel";
            this.fileNameLabel.Size = new Size(0x5d, 13);
            this.fileNameLabel.TabIndex = 1;
            this.fileNameLabel.Text = "CSV File to import:";
            this.browse.Location = new Point(0x177, 0x15);
            this.browse.Name = "browse";
            this.browse.Size = new Size(0x4b, 0x17);
            this.browse.TabIndex = 2;
            this.browse.Text = "B&rowse...";
            this.browse.UseVisualStyleBackColor = true;
            this.browse.Click += new EventHandler(this.browse_Click);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x10, 0x15);
            this.label2.Name = "label2";
            this.label2.Size = new Size(400, 0x27);
            this.label2.TabIndex = 3;
            this.label2.Text = resources.GetString("label2.Text");
            this.importSecrets.AutoSize = true;
            this.importSecrets.Location = new Point(0x13, 0x45);
            this.importSecrets.Name = "importSecrets";
            this.importSecrets.Size = new Size(0x11a, 0x11);
            this.importSecrets.TabIndex = 4;
            this.importSecrets.Text = "Import &secret key data too ( THIS IS LESS SECURE! )";
            this.importSecrets.UseVisualStyleBackColor = true;
            this.secretDataGroupBox.Controls.Add(this.label2);
            this.secretDataGroupBox.Controls.Add(this.importSecrets);
            this.secretDataGroupBox.Location = new Point(12, 0x3a);
            this.secretDataGroupBox.Name = "secretDataGroupBox";
            this.secretDataGroupBox.Size = new Size(0x1b6, 0x5f);
            this.secretDataGroupBox.TabIndex = 5;
            this.secretDataGroupBox.TabStop = false;
            this.secretDataGroupBox.Text = "Secret key data";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(0x177, 0xb3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(0x4b, 0x17);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.goButton.Location = new Point(0x126, 0xb3);
            this.goButton.Name = "goButton";
            this.goButton.Size = new Size(0x4b, 0x17);
            this.goButton.TabIndex = 7;
            this.goButton.Text = "&Import";
            this.goButton.UseVisualStyleBackColor = true;
            this.goButton.Click += new EventHandler(this.goButton_Click);
            this.importCSVFileDialog.DefaultExt = "csv";
            this.importCSVFileDialog.FileName = "Yubikey Data.csv";
            this.importCSVFileDialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            this.importCSVFileDialog.Title = "Import Yubikey Data";
            base.AcceptButton = this.goButton;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelButton;
            base.ClientSize = new Size(0x1d1, 0xd6);
            base.Controls.Add(this.goButton);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.secretDataGroupBox);
            base.Controls.Add(this.browse);
            base.Controls.Add(this.fileNameLabel);
            base.Controls.Add(this.fileName);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ImportCsvDialog";
            this.Text = "Import CSV";
            this.secretDataGroupBox.ResumeLayout(false);
            this.secretDataGroupBox.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public ImportCsvDialog()
        {
            this.InitializeComponent();
            // Cancel is the starting result, and goButton_Click is the only place that sets OK.
            base.DialogResult = DialogResult.Cancel;
        }

        private void goButton_Click(object sender, EventArgs e)
        {
            // goButton has no DialogResult of its own, so this is what makes ShowDialog return OK,
            // also when Enter triggers it as AcceptButton.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void browse_Click(object sender, EventArgs e)
        {
            // If the picker is cancelled, the typed path is kept.
            if (this.importCSVFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.fileName.Text = this.importCSVFileDialog.FileName;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Escape also reaches this handler, because this button is the form's CancelButton.
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        /// <summary>
        /// Returns the text box as typed, so the path may be empty or name no existing file; the
        /// Import button accepts it unchecked.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName.Text;
            }
        }

        /// <summary>
        /// False unless the box is ticked; it starts unticked.
        /// </summary>
        public bool ImportPrivateData
        {
            get
            {
                return this.importSecrets.Checked;
            }
        }
    }
}
