namespace Update_700P
{
    partial class DisclaimerTile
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
            this.labelDisclaimer = new System.Windows.Forms.Label();
            this.buttonAccept = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelDisclaimer
            // 
            this.labelDisclaimer.Location = new System.Drawing.Point(10, 10);
            this.labelDisclaimer.Name = "labelDisclaimer";
            this.labelDisclaimer.Size = new System.Drawing.Size(380, 320);
            this.labelDisclaimer.TabIndex = 0;
            // 
            // buttonAccept
            // 
            this.buttonAccept.Location = new System.Drawing.Point(290, 345);
            this.buttonAccept.Name = "buttonAccept";
            this.buttonAccept.Size = new System.Drawing.Size(100, 26);
            this.buttonAccept.TabIndex = 1;
            this.buttonAccept.UseVisualStyleBackColor = true;
            this.buttonAccept.Click += new System.EventHandler(this.buttonAccept_Click);
            // 
            // DisclaimerTile
            // 
            this.Controls.Add(this.labelDisclaimer);
            this.Controls.Add(this.buttonAccept);
            this.Name = "DisclaimerTile";
            this.Size = new System.Drawing.Size(400, 380);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label labelDisclaimer;
        private System.Windows.Forms.Button buttonAccept;
    }
}
