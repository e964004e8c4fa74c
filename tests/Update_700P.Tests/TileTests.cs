/*
 * Drives Form1's tiles by clicking their buttons. button2 on the opening message brings up the
 * disclaimer, and accepting it returns to the message tile asking for a file. Separately, a yes/no
 * message reports which button was pressed.
 */
using Xunit;

namespace Update_700P.Tests
{
    public class TileTests
    {
        [Fact]
        public void StartShowsDisclaimerAndAcceptAsksForFile()
        {
            using (Form1 form = TestFiles.ShowForm())
            {
                TestFiles.Click(TestFiles.MessageTile(form), "button2");
                Assert.True(form.Controls["disclaimerTile1"].Visible);
                Assert.False(TestFiles.MessageTile(form).Visible);

                TestFiles.Click(form.Controls["disclaimerTile1"], "buttonAccept");
                Assert.True(TestFiles.MessageTile(form).Visible);
                Assert.Equal("Please choose the firmware file for the update.", TestFiles.MessageTile(form).MessageText);
            }
        }

        [Fact]
        public void YesNoMessageReportsYesAndNo()
        {
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            {
                messageTile tile = new messageTile();
                form.Controls.Add(tile);
                // The form is shown before clicking so the tile and its buttons are visible.
                form.Show();
                // Stays null until a click raises ButtonClickedEvent, then holds the last reported
                // result, so each assert sees only the click just before it.
                MsgResult? clicked = null;
                tile.ButtonClickedEvent += (sender, e) => clicked = e.EventType;
                tile.ShowMessage("failed", "again?", messageTile.BtnStyle.btnYesNo, messageTile.MsgIndication.mbCritical);

                TestFiles.Click(tile, "button1");
                Assert.Equal(MsgResult.mbYes, clicked);
                TestFiles.Click(tile, "button2");
                Assert.Equal(MsgResult.mbNo, clicked);
            }
        }
    }
}
