/*
 * Shows the disclaimer; its Accept button raises NotifyEvent.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace Update_700P
{
    public partial class DisclaimerTile : UserControl
    {
        public event EventHandler NotifyEvent;

        public DisclaimerTile()
        {
            InitializeComponent();
        }

        public void bindResource(ResourceManager resourceManager)
        {
            labelDisclaimer.Text = resourceManager.GetString("DisclaimerText");
            buttonAccept.Text = resourceManager.GetString("Button_Accept");
        }

        private void buttonAccept_Click(object sender, EventArgs e)
        {
            NotifyEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
