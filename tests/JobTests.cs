using System.Linq;
using System.Windows.Forms;
using EConTech.Windows.MACUI;
using Xunit;

namespace RegisterWindowBuilder.Tests
{
    /// <summary>
    /// One test for each job of the program, started through RegWin as a user starts it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void OpeningTheExampleMapShowsARowPerRegisterWithEachFieldsControl()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                Assert.Equal("SoundChip.xml", frame.Name);
                Assert.Equal("SoundChip", frame.Text);
                Assert.Equal("Register Window For SoundChip", Harness.All<TabControl>(frame).Single().SelectedTab.Text);
                Assert.Equal(5, Harness.All<Button>(frame).Count(button => button.Text == "Read"));
                Assert.Equal("Run", Harness.Find<RegCheckBox>(frame, "Engine_Runckbx").Text);
                Assert.Equal("Low Pass", Harness.Find<ComboBox>(frame, "Filter_Typecmbx").Text);
                Assert.Equal(3, Harness.Find<NumericUpDown>(frame, "Fade_Stepsnmtxbx").Value);
                Assert.Equal(8, Harness.Find<MACTrackBar>(frame, "VolumemacSldr").Value);
                Assert.Equal(4, Harness.All<Label>(frame).Count(label => label.Text == "-- Reserved --"));
                Assert.False(Harness.Find<Button>(frame, "Engine_StatusWritebtnw").Enabled);
            }
        }
    }
}
