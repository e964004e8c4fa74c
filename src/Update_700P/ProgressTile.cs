/*
 * Shows a running task: a message at the top, a bar that runs (Style_Working) or shows the
 * progress (Style_Progress), and a status line under the bar.
 */
using System.Windows.Forms;

namespace Update_700P
{
    public partial class ProgressTile : UserControl
    {
        public enum ProgressStyle
        {
            Style_Working,
            Style_Progress
        }

        public ProgressTile()
        {
            InitializeComponent();
        }

        public string ProgressMessage
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public void SetProgressStyle(ProgressStyle style)
        {
            progressBar1.Style = (style == ProgressStyle.Style_Working) ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
        }

        public void SetStatus(string status)
        {
            labelStatus.Text = status;
        }

        public void SetProgress(int progress)
        {
            progressBar1.Value = progress;
        }
    }
}
