/*
 * Shows the register data of the connected device.
 */
using System;
using System.Windows.Forms;

namespace Update_700P
{
    public partial class DeviceInfoTile : UserControl
    {
        public DeviceInfoTile()
        {
            InitializeComponent();
        }

        public void SetDeviceRegisterData(Types.DeviceRegisterData registerData)
        {
            labelValues.Text = string.Join(Environment.NewLine,
                                           registerData.Name,
                                           registerData.Type,
                                           registerData.HwVersion,
                                           registerData.Partnumber,
                                           registerData.SerialNr,
                                           "0x" + registerData.ProductCode.ToString("X4"));
        }

        public void Clear()
        {
            labelValues.Text = "";
        }
    }
}
