/*
 * Drives the program end to end through a RegWin started by Harness: it opens the SoundChip.xml
 * example map into a CellFrame, then acts on its controls, menus and Read/Write buttons as a user
 * would. Each test checks the visible controls against the bytes Harness.Device reports. This
 * traces one edit from control to register to device, and one device value back to the controls.
 * The Capture Window's BIN, HEX and DEC items choose how Read shows and how Write parses register
 * values, and tests open it through the View menu before touching capture_regwin. The last test
 * reads the hand-written GlobalRegisters map directly, with no window.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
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
            // The using block disposes the RegWin even when an assertion throws.
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                // The frame's Name keeps the file name, while its Text drops the .xml extension.
                Assert.Equal("SoundChip.xml", frame.Name);
                Assert.Equal("SoundChip", frame.Text);
                Assert.Equal("Register Window For SoundChip", Harness.All<TabControl>(frame).Single().SelectedTab.Text);
                // There is one Read button per register row, so the example map is expected to
                // hold five registers.
                Assert.Equal(5, Harness.All<Button>(frame).Count(button => button.Text == "Read"));
                Assert.Equal("Run", Harness.Find<RegCheckBox>(frame, "Engine_Runckbx").Text);
                Assert.Equal("Low Pass", Harness.Find<ComboBox>(frame, "Filter_Typecmbx").Text);
                Assert.Equal(3, Harness.Find<NumericUpDown>(frame, "Fade_Stepsnmtxbx").Value);
                Assert.Equal(8, Harness.Find<MACTrackBar>(frame, "VolumemacSldr").Value);
                // Each of the four reserved bit fields gets a label in place of a control.
                Assert.Equal(4, Harness.All<Label>(frame).Count(label => label.Text == "-- Reserved --"));
                // Engine_Status is expected to be read-only: its Write button is disabled, and so
                // is the Engine_Busy check box.
                Assert.False(Harness.Find<Button>(frame, "Engine_StatusWritebtnw").Enabled);
                Assert.False(Harness.Find<RegCheckBox>(frame, "Engine_Busyckbx").Enabled);
            }
        }

        [Fact]
        public void EditingAFieldControlSendsItsRegisterToTheDevice()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                RegCheckBox mute = Harness.Find<RegCheckBox>(frame, "Muteckbx");
                // Setting Checked is enough to send the register; no Write click is needed.
                mute.Checked = true;
                Assert.Equal(new byte[] { 0x03 }, Harness.Device(0x40F8));
                Assert.Equal("Muted", mute.Text);
                // The check box text comes from the setting tag for its new state, and its
                // parent's colour follows that state; unchecking restores both.
                Assert.Equal(Color.DarkSeaGreen, mute.Parent.BackColor);
                mute.Checked = false;
                Assert.Equal("Sound", mute.Text);
                Assert.Equal(Color.LightGray, mute.Parent.BackColor);

                Harness.Find<ComboBox>(frame, "Filter_Typecmbx").SelectedIndex = 3;
                Assert.Equal(new byte[] { 0x06 }, Harness.Device(0x40F8));
                Harness.Find<MACTrackBar>(frame, "VolumemacSldr").Value = 15;
                Harness.Find<NumericUpDown>(frame, "Fade_Stepsnmtxbx").Value = 9;
                // Volume and Fade_Steps share the register at 0x40F7, Volume in the high nibble
                // and Fade_Steps in the low one, so 15 and 9 give 0xF9. The Read test shows the
                // reverse: 0x5A splits into 5 and 10.
                Assert.Equal(new byte[] { 0xF9 }, Harness.Device(0x40F7));
            }
        }

        [Fact]
        public void ReadFillsTheRegisterFromTheDeviceAndShowsItInTheChosenFormat()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                TextBox box = Harness.Find<TextBox>(frame, "Volume_ControlReadtxbx");
                // SetDevice changes only the device side, and the controls keep their old values
                // until Read is clicked.
                Harness.SetDevice(0x40F7, 0x5A);
                Harness.Click(frame, "Volume_ControlReadbtn");
                // Binary is the format until the Capture Window checks another one.
                Assert.Equal("01011010", box.Text);
                Assert.Equal(5, Harness.Find<MACTrackBar>(frame, "VolumemacSldr").Value);
                Assert.Equal(10, Harness.Find<NumericUpDown>(frame, "Fade_Stepsnmtxbx").Value);

                // capture_regwin is null once the window closes (see the format-menu test), so the
                // window is opened before its items are used.
                Harness.Menu(win, "View", "Capture Window");
                win.capture_regwin.hEXToolStripMenuItem1.PerformClick();
                Harness.Click(frame, "Volume_ControlReadbtn");
                // Each click reads again and formats in the item now checked: 0x5A shows as 0x5A
                // in hex and 90 in decimal.
                Assert.Equal("0x5A", box.Text);
                win.capture_regwin.dECToolStripMenuItem1.PerformClick();
                Harness.Click(frame, "Volume_ControlReadbtn");
                Assert.Equal("90", box.Text);
            }
        }

        [Fact]
        public void WriteSendsTheTypedValueInEachFormatAndRefusesAnEmptyBox()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                // In the default binary format, characters that are not binary digits are expected
                // to drop out: "1012" leaves 101, which is 5.
                Harness.Type(frame, "Volume_Control", "1012");
                Harness.Click(frame, "Volume_ControlWritebtnw");
                Assert.Equal(new byte[] { 0x05 }, Harness.Device(0x40F7));

                Harness.Menu(win, "View", "Capture Window");
                win.capture_regwin.hEXToolStripMenuItem1.PerformClick();
                // In hex, "1g" loses the g and writes 0x01.
                Harness.Type(frame, "Volume_Control", "1g");
                Harness.Click(frame, "Volume_ControlWritebtnw");
                Assert.Equal(new byte[] { 0x01 }, Harness.Device(0x40F7));
                win.capture_regwin.dECToolStripMenuItem1.PerformClick();
                // In decimal, "2f00" keeps 200 (0xC8), and its high nibble 12 then shows on the
                // Volume slider.
                Harness.Type(frame, "Volume_Control", "2f00");
                Harness.Click(frame, "Volume_ControlWritebtnw");
                Assert.Equal(new byte[] { 200 }, Harness.Device(0x40F7));
                Assert.Equal(12, Harness.Find<MACTrackBar>(frame, "VolumemacSldr").Value);

                // As the test name says, the box is empty at this click, so the only message
                // expected is one captioned Input Error.
                Assert.Equal(new[] { "Input Error" }, Harness.Captions(() => Harness.Click(frame, "Volume_ControlWritebtnw")));
            }
        }

        [Fact]
        public void TheCaptureWindowsFormatMenuKeepsOneItemCheckedUntilItCloses()
        {
            using (RegWin win = Harness.Start())
            {
                Harness.Menu(win, "View", "Capture Window");
                CaptureWnd capture = win.capture_regwin;
                // The three format items behave like radio buttons, and BIN starts checked.
                Assert.True(capture.bINToolStripMenuItem1.Checked);
                capture.hEXToolStripMenuItem1.PerformClick();
                Assert.False(capture.bINToolStripMenuItem1.Checked);
                Assert.True(capture.hEXToolStripMenuItem1.Checked);
                Assert.False(capture.dECToolStripMenuItem1.Checked);
                capture.Close();
                // Closing clears the reference on the RegWin, so it must be reopened through the
                // View menu before further use.
                Assert.Null(win.capture_regwin);
            }
        }

        [Fact]
        public void SavedSettingsLoadBackIntoRegistersControlsAndDeviceButNotForAnotherChip()
        {
            // The file name is fixed in the temp folder, so each run overwrites it.
            string settings = Path.Combine(Path.GetTempPath(), "settings.xml");
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                NumericUpDown divider = Harness.Find<NumericUpDown>(frame, "Dividernmtxbx");
                divider.Value = 300;
                // The saved file names the chip at its root and stores each field's value as text
                // under its fname.
                win.SaveSettings(settings);
                XmlDocument saved = new XmlDocument();
                saved.Load(settings);
                Assert.Equal("SoundChip", saved.DocumentElement.GetAttribute("chipname"));
                Assert.Equal("300", ((XmlElement)saved.SelectSingleNode("//field[@fname='Divider']")).GetAttribute("value"));

                divider.Value = 7;
                // Loading puts 300 back into the control and also sends the register: 300 is
                // 0x012C, written as 0x01 then 0x2C.
                win.LoadSettings(settings);
                Assert.Equal(300, divider.Value);
                Assert.Equal(new byte[] { 0x01, 0x2C }, Harness.Device(0x4100, 2));

                // The chip name is changed, and so is the Divider value, so that a load which went
                // through would show in the control.
                saved.DocumentElement.SetAttribute("chipname", "OtherChip");
                ((XmlElement)saved.SelectSingleNode("//field[@fname='Divider']")).SetAttribute("value", "5");
                saved.Save(settings);
                Assert.Equal(new[] { "Load Error" }, Harness.Captions(() => win.LoadSettings(settings)));
                // The refused load leaves the control at 300, not 5.
                Assert.Equal(300, divider.Value);
            }
        }

        [Fact]
        public void TheSequencerMenuAddsASequencerTabToTheActiveRegisterWindow()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                Harness.Menu(win, "View", "Sequencer");
                TabControl tabs = Harness.All<TabControl>(frame).Single();
                // The Sequencer page is added beside the register page and becomes the selected
                // tab.
                Assert.Equal(2, tabs.TabCount);
                Assert.Equal("Sequencer For THIS IC", tabs.SelectedTab.Text);
            }
        }

        [Fact]
        public void TheHandWrittenMapStartsTheSoundEngineAtRun()
        {
            // GlobalRegisters needs no window or map file, and its Run register starts at 1.
            Analog.FixInt.Register run = new GlobalRegisters().SoundEngineRunReg;
            Assert.Equal(0x40F6u, run.Address);
            Assert.Equal("00000001", run.DataString);
            Assert.Equal(1, run.GetField("Engine Run").Data);
            // The two-argument constructor is expected to give the same start value.
            Assert.Equal("00000001", new GlobalRegisters(this, "Sound Engine").SoundEngineRunReg.DataString);
        }
    }
}
