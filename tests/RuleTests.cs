/*
 * Checks the rules under the jobs by building small register maps with Harness.Map and opening
 * them in a RegWin. Each test then inspects both the controls created and the Register objects
 * compiled for the map. Reg reads a Register from the compiled register assembly by property name
 * through reflection, so field classes and bit strings can be compared with the window. Other
 * tests collect message box captions through Harness.Captions, or redirect Console.Out to read the
 * lines each bus prints for a write and a read.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Analog.FixInt;
using EConTech.Windows.MACUI;
using Xunit;

namespace RegisterWindowBuilder.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the generated code for each field type and length, its error
    /// paths, the settings each field takes, the bytes on each bus and multi-byte registers.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The assembly's type is known only at run time, so the property is looked up by name; for
        /// an unknown name, GetProperty returns null and the call throws NullReferenceException.
        /// </summary>
        private static Register Reg(CellFrame frame, string property)
        {
            object assembly = frame.GetTheRegisterAssembly();
            return (Register)assembly.GetType().GetProperty(property).GetValue(assembly, null);
        }

        [Fact]
        public void EachFieldTypeAndLengthGetsItsFieldClassAndControlAndTakesItsOwnSettings()
        {
            string map = Harness.Map(
                "<field fname=\"Choice\" length=\"3\" type=\"ComboBox\" value=\"6\">" +
                string.Concat(Enumerable.Range(0, 8).Select(i => "<setting tag=\"C" + i + "\" value=\"" + i + "\"/>")) + "</field>" +
                "<field fname=\"Level\" length=\"2\" type=\"Slider\" value=\"1\"/>" +
                "<field fname=\"Fail Bit\" length=\"1\" type=\"CheckBox\" value=\"0\"><setting tag=\"A\" value=\"0\"/><setting tag=\"B\" value=\"0\"/></field>" +
                "<field fname=\"Next Bit\" length=\"1\" type=\"CheckBox\" value=\"0\"><setting tag=\"Off\" value=\"0\"/><setting tag=\"On\" value=\"1\"/></field>" +
                "<field fname=\"Low\" length=\"1\" type=\"null\" value=\"0\"><setting tag=\"Reserved\" value=\"0\"/></field>", chip: "FieldChip");
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, map);
                // Opening writes the generated source to the working folder, named after the chip.
                Assert.True(File.Exists("FieldChip.cs"));
                Register reg = Reg(frame, "REG");
                // The expected types run from Low, the last map field, back to Choice. Only the
                // combo box field is an IntListField and only the working one-bit check box a
                // BoolField. Fail Bit, whose two settings share one value, becomes an IntField
                // named as reserved.
                Assert.Equal(new[] { typeof(IntField), typeof(BoolField), typeof(IntField), typeof(IntField), typeof(IntListField) },
                    reg.Fields.Select(field => field.GetType()));
                Assert.Equal("Fail Bit Reserved", reg.Fields[2].Name);
                // Fields fill the byte from the top bit down in map order: Choice 6 is 110, Level
                // 1 is 01, and Fail Bit, Next Bit and Low are 0, giving 11001000.
                Assert.Equal("11001000", reg.DataString);

                Assert.Equal(8, Harness.Find<ComboBox>(frame, "Choicecmbx").Items.Count);
                // A two-bit slider runs up to 3.
                Assert.Equal(3, Harness.Find<MACTrackBar>(frame, "LevelmacSldr").Maximum);
                // Fail Bit's two settings both use 0, so it gets the error label rather than a
                // check box.
                Assert.Single(Harness.All<Label>(frame), label => label.Text == "-- ERROR ON THIS BITFIELD --");
                RegCheckBox next = Harness.Find<RegCheckBox>(frame, "Next_Bitckbx");
                Assert.Equal("Off", next.Text);
                next.Checked = true;
                Assert.Equal("On", next.Text);
            }
        }

        [Fact]
        public void AMapThatDoesNotCompileShowsItsErrorsAndClosesItsWindow()
        {
            string twoNames = Harness.Map(
                "<field fname=\"Same\" length=\"4\" type=\"NumericTxbx\" value=\"0\"/><field fname=\"Same\" length=\"4\" type=\"NumericTxbx\" value=\"0\"/>",
                chip: "SameChip");
            string shortList = Harness.Map(
                "<field fname=\"Short\" length=\"2\" type=\"ComboBox\" value=\"0\"><setting tag=\"A\" value=\"0\"/><setting tag=\"B\" value=\"1\"/></field>" +
                "<field fname=\"Others\" length=\"6\" type=\"null\" value=\"0\"><setting tag=\"Reserved\" value=\"0\"/></field>", chip: "ShortChip");
            using (RegWin win = Harness.Start())
            {
                Assert.Equal(new[] { "Compilation Error" }, Harness.Captions(() => win.OpenRegisterMap(twoNames)));
                Assert.Empty(win.MdiChildren);
                // The two-bit combo box with only two settings first raises a Register Window
                // Error and then still fails to compile; no child window is left open in either
                // case.
                Assert.Equal(new[] { "Register Window Error", "Compilation Error" }, Harness.Captions(() => win.OpenRegisterMap(shortList)));
                Assert.Empty(win.MdiChildren);
                // A good map opened afterwards yields exactly one child window.
                Harness.Open(win, "SoundChip.xml");
                Assert.Single(win.MdiChildren);
            }
        }

        [Fact]
        public void AFieldThatNoControlFitsShowsAnErrorAndIsSavedAndLoadedAsReserved()
        {
            string map = Harness.Map(
                "<field fname=\"Pair\" length=\"2\" type=\"CheckBox\" value=\"0\"><setting tag=\"A\" value=\"0\"/><setting tag=\"B\" value=\"1\"/></field>" +
                "<field fname=\"Count\" length=\"2\" type=\"NumericTxbx\" value=\"2\"/>" +
                "<field fname=\"Rest\" length=\"4\" type=\"null\" value=\"0\"><setting tag=\"Reserved\" value=\"0\"/></field>", chip: "PairChip");
            string settings = Path.Combine(Path.GetTempPath(), "PairSettings.xml");
            using (RegWin win = Harness.Start())
            {
                // A two-bit check box raises no message box; the field only shows an error label.
                Assert.Empty(Harness.Captions(() => win.OpenRegisterMap(map)));
                // Harness.Open is not used here, so the frame is taken from the active MDI child.
                CellFrame frame = (CellFrame)win.ActiveMdiChild;
                Assert.Single(Harness.All<Label>(frame), label => label.Text == "-- ERROR ON THIS BITFIELD --");
                NumericUpDown count = Harness.Find<NumericUpDown>(frame, "Countnmtxbx");
                Assert.Equal(2, count.Value);
                win.SaveSettings(settings);
                count.Value = 1;
                win.LoadSettings(settings);
                // Save and load still round-trip the fields beside the errored one.
                Assert.Equal(2, count.Value);
            }
        }

        /// <summary>
        /// I2C and SPI target 0x38, and the other two buses target 0x12. Every write sends 00 12
        /// before the value, and only the plain SPI read lists the single byte 12.
        /// </summary>
        [Theory]
        [InlineData("I2C", "I2C write 0x38: 00 12 05", "I2C read 0x38 at 00 12: 05")]
        [InlineData("SPI", "SPI write 0x38: 00 12 05", "SPI read 0x38 at 12: 05")]
        [InlineData("SPI_L", "SPILittleEnd write 0x12: 00 12 05", "SPILittleEnd read 0x12 at 00 12: 05")]
        [InlineData("SPI_M", "SPIMotoloraMode write 0x12: 00 12 05", "SPIMotoloraMode read 0x12 at 00 12: 05")]
        public void EachBusSendsTheAddressBytesMostSignificantFirstThenTheValue(string bus, string write, string read)
        {
            // Level takes the high nibble and Value the low one, so Value 5 with Level 0 makes the
            // byte 05.
            string map = Harness.Map("<field fname=\"Level\" length=\"4\" type=\"Slider\" value=\"0\"/>" +
                "<field fname=\"Value\" length=\"4\" type=\"NumericTxbx\" value=\"0\"/>", bus, "BusChip");
            using (RegWin win = Harness.Start())
            using (StringWriter output = new StringWriter())
            {
                CellFrame frame = Harness.Open(win, map);
                TextWriter console = Console.Out;
                // Bus traffic is printed to Console.Out, and the finally block restores the old
                // writer even when an action throws.
                Console.SetOut(output);
                try
                {
                    Harness.Find<NumericUpDown>(frame, "Valuenmtxbx").Value = 5;
                    Harness.Click(frame, "RegReadbtn");
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Splitting drops empty entries, leaving one line per transfer.
                string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // Once each, though two field controls show the register.
                Assert.Equal(new[] { write, read }, lines);
            }
        }

        [Fact]
        public void AMultiByteRegisterGoesOutAndComesBackMostSignificantByteFirst()
        {
            using (RegWin win = Harness.Start())
            {
                CellFrame frame = Harness.Open(win, "SoundChip.xml");
                Harness.Menu(win, "View", "Capture Window");
                win.capture_regwin.hEXToolStripMenuItem1.PerformClick();
                // In hex, F001 goes out as F0 then 01. Divider then shows 1, which fits it holding
                // the low twelve bits: 0xF001 keeps 0x001 and 0x0ABC keeps 0xABC.
                Harness.Type(frame, "Sample_Divider", "F001");
                Harness.Click(frame, "Sample_DividerWritebtnw");
                Assert.Equal(new byte[] { 0xF0, 0x01 }, Harness.Device(0x4100, 2));
                Assert.Equal(1, Harness.Find<NumericUpDown>(frame, "Dividernmtxbx").Value);

                Harness.SetDevice(0x4100, 0x0A, 0xBC);
                Harness.Click(frame, "Sample_DividerReadbtn");
                // Hex pads a two-byte register to four digits, and binary prints each byte as
                // eight digits with a space between bytes.
                Assert.Equal("0x0ABC", Harness.Find<TextBox>(frame, "Sample_DividerReadtxbx").Text);
                Assert.Equal(0xABC, Harness.Find<NumericUpDown>(frame, "Dividernmtxbx").Value);
                win.capture_regwin.bINToolStripMenuItem1.PerformClick();
                Harness.Click(frame, "Sample_DividerReadbtn");
                Assert.Equal("00001010 10111100", Harness.Find<TextBox>(frame, "Sample_DividerReadtxbx").Text);
            }
        }
    }
}
