namespace Update_700P
{
    partial class DeviceInfoTile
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
            this.labelCaptions = new System.Windows.Forms.Label();
            this.labelValues = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelCaptions
            // 
            this.labelCaptions.Location = new System.Drawing.Point(10, 10);
            this.labelCaptions.Name = "labelCaptions";
            this.labelCaptions.Size = new System.Drawing.Size(110, 108);
            this.labelCaptions.TabIndex = 0;
            this.labelCaptions.Text = "Name:\r\nType:\r\nHardware:\r\nPart number:\r\nSerial number:\r\nProduct code:";
            // 
            // labelValues
            // 
            this.labelValues.Location = new System.Drawing.Point(120, 10);
            this.labelValues.Name = "labelValues";
            this.labelValues.Size = new System.Drawing.Size(270, 108);
            this.labelValues.TabIndex = 1;
            // 
            // DeviceInfoTile
            // 
            this.Controls.Add(this.labelCaptions);
            this.Controls.Add(this.labelValues);
            this.Name = "DeviceInfoTile";
            this.Size = new System.Drawing.Size(400, 128);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label labelCaptions;
        private System.Windows.Forms.Label labelValues;
    }
}
