namespace Update_700P
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.messageTile1 = new messageTile();
            this.progressTile1 = new ProgressTile();
            this.disclaimerTile1 = new DisclaimerTile();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripFileName = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripEAENumber = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripComPort = new System.Windows.Forms.ToolStripStatusLabel();
            this.deviceInfoTile1 = new DeviceInfoTile();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.SteelBlue;
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(424, 44);
            this.panel2.TabIndex = 6;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(160, 24);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // messageTile1
            // 
            this.messageTile1.ButtonStyle = messageTile.BtnStyle.btnOk;
            this.messageTile1.Indicator = messageTile.MsgIndication.mbInformation;
            this.messageTile1.Location = new System.Drawing.Point(12, 202);
            this.messageTile1.MessageText = "";
            this.messageTile1.Name = "messageTile1";
            this.messageTile1.PromptText = "";
            this.messageTile1.Size = new System.Drawing.Size(400, 225);
            this.messageTile1.TabIndex = 9;
            // 
            // progressTile1
            // 
            this.progressTile1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.progressTile1.Location = new System.Drawing.Point(12, 202);
            this.progressTile1.Name = "progressTile1";
            this.progressTile1.ProgressMessage = "Update läuft, bitte warten...";
            this.progressTile1.Size = new System.Drawing.Size(400, 225);
            this.progressTile1.TabIndex = 7;
            // 
            // disclaimerTile1
            // 
            this.disclaimerTile1.Location = new System.Drawing.Point(12, 47);
            this.disclaimerTile1.Name = "disclaimerTile1";
            this.disclaimerTile1.Size = new System.Drawing.Size(400, 380);
            this.disclaimerTile1.TabIndex = 8;
            // 
            // statusStrip1
            // 
            this.statusStrip1.AutoSize = false;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFileName,
            this.toolStripEAENumber,
            this.toolStripComPort});
            this.statusStrip1.Location = new System.Drawing.Point(0, 431);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(424, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripFileName
            // 
            this.toolStripFileName.AutoSize = false;
            this.toolStripFileName.Name = "toolStripFileName";
            this.toolStripFileName.Size = new System.Drawing.Size(300, 17);
            this.toolStripFileName.Text = "fileName";
            this.toolStripFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripEAENumber
            // 
            this.toolStripEAENumber.AutoSize = false;
            this.toolStripEAENumber.Name = "toolStripEAENumber";
            this.toolStripEAENumber.Size = new System.Drawing.Size(65, 17);
            this.toolStripEAENumber.Text = "EAEXXXX";
            // 
            // toolStripComPort
            // 
            this.toolStripComPort.AutoSize = false;
            this.toolStripComPort.Name = "toolStripComPort";
            this.toolStripComPort.Size = new System.Drawing.Size(60, 17);
            this.toolStripComPort.Text = "COM";
            // 
            // deviceInfoTile1
            // 
            this.deviceInfoTile1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.deviceInfoTile1.Location = new System.Drawing.Point(12, 51);
            this.deviceInfoTile1.Name = "deviceInfoTile1";
            this.deviceInfoTile1.Size = new System.Drawing.Size(400, 128);
            this.deviceInfoTile1.TabIndex = 11;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(424, 453);
            this.Controls.Add(this.deviceInfoTile1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.messageTile1);
            this.Controls.Add(this.progressTile1);
            this.Controls.Add(this.disclaimerTile1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update Series 700   V1.00";
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel2;
        private ProgressTile progressTile1;
        private DisclaimerTile disclaimerTile1;
        private messageTile messageTile1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripFileName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripEAENumber;
        private System.Windows.Forms.ToolStripStatusLabel toolStripComPort;
        private DeviceInfoTile deviceInfoTile1;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
