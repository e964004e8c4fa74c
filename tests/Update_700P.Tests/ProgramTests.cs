/*
 * Checks that command-line switches are parsed into ArgumentValues and shown in Form1's status
 * strip, and that the first message Form1 shows follows the thread's current culture.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Update_700P.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void CommandLineReachesForm1()
        {
            ArgumentValues values = Program.ParseArguments(new[] { "-auto", "-repeat", "-port", "2", "-file", "a.mhx" });
            Assert.Equal("a.mhx", values.fileName);
            Assert.Equal("2", values.comPort);
            Assert.True(values.automaticEnabled && values.repeatingEnabled);

            // The switches come in a different order than in the call above. The status strip
            // shows only the file name of the path, and the port text exactly as it was given.
            using (Form1 form = TestFiles.ShowForm("-file", "/tmp/fw.mhx", "-port", "COM7"))
            {
                ToolStripItemCollection status = ((StatusStrip)form.Controls["statusStrip1"]).Items;
                Assert.Equal("fw.mhx", status["toolStripFileName"].Text);
                Assert.Equal("COM7", status["toolStripComPort"].Text);
            }
        }

        [Theory]
        [InlineData("en-US", "Welcome")]
        [InlineData("de-DE", "Willkommen")]
        public void OpensOnWelcomeInTheUsersLanguage(string culture, string welcome)
        {
            // The culture is restored in finally so that later tests on this thread, which run one
            // at a time, still see the original culture.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                using (Form1 form = TestFiles.ShowForm())
                {
                    Assert.StartsWith(welcome, TestFiles.MessageTile(form).MessageText);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
