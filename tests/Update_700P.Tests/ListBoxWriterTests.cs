/*
 * Checks that ListBoxWriter adds one list item per newline-ended line, keeping the newline, and
 * holds back a trailing partial line until its newline is written.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Update_700P.Tests
{
    public class ListBoxWriterTests
    {
        [Fact]
        public void EachWrittenLineBecomesOneItem()
        {
            using (ListBox list = new ListBox())
            {
                ListBoxWriter writer = new ListBoxWriter(list);

                writer.Write("first\nsecond\nthird");
                Assert.Equal(new[] { "first\n", "second\n" }, list.Items.Cast<string>());

                writer.Write('\n');
                Assert.Equal("third\n", list.Items[2]);
            }
        }
    }
}
