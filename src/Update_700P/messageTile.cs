/*
 * Shows a message, a prompt below it, an indication icon and the buttons of a style; a click
 * raises ButtonClickedEvent with the result of the button.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Update_700P
{
    public partial class messageTile : UserControl
    {
        public enum BtnStyle
        {
            btnOk,
            btnStart,
            btnContinue,
            btnYesNo
        }

        public enum MsgIndication
        {
            mbNone,
            mbInformation,
            mbExclamation,
            mbCritical
        }

        // caption of button2 for each style; in btnYesNo button1 is Yes
        private static readonly string[] captionKeys = { "Button_OK", "Button_Start", "Button_Continue", "Button_No" };

        private ResourceManager res_man;
        private BtnStyle buttonStyle;
        private MsgIndication indicator;

        public event ButtonClickedHandler ButtonClickedEvent;

        public messageTile()
        {
            InitializeComponent();
        }

        public string MessageText
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public string PromptText
        {
            get { return labelPrompt.Text; }
            set { labelPrompt.Text = value; }
        }

        public BtnStyle ButtonStyle
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                button1.Visible = (value == BtnStyle.btnYesNo);
                button1.Text = GetText("Button_Yes");
                button2.Text = GetText(captionKeys[(int)value]);
            }
        }

        public MsgIndication Indicator
        {
            get { return indicator; }
            set
            {
                indicator = value;
                Icon[] icons = { null, SystemIcons.Information, SystemIcons.Exclamation, SystemIcons.Error };
                pictureBoxIcon.Image = (icons[(int)value] != null) ? icons[(int)value].ToBitmap() : null;
            }
        }

        public void ShowMessage(string message, string prompt, BtnStyle style, MsgIndication indication)
        {
            MessageText = message;
            PromptText = prompt;
            ButtonStyle = style;
            Indicator = indication;
        }

        public void bindResource(ResourceManager resourceManager)
        {
            res_man = resourceManager;
            ButtonStyle = buttonStyle;
        }

        private string GetText(string key)
        {
            return (res_man != null) ? res_man.GetString(key) : key;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            ButtonClickedEvent?.Invoke(this, new MsgClickedArgs(MsgResult.mbYes));
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            MsgResult result = (buttonStyle == BtnStyle.btnYesNo) ? MsgResult.mbNo : MsgResult.mbOK;
            ButtonClickedEvent?.Invoke(this, new MsgClickedArgs(result));
        }
    }
}
