using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RegisterWindowBuilder
{
    /// <summary>
    /// The capture window. Its Format menu (BIN, HEX or DEC, one checked) sets how register values
    /// are read out and typed in, and it converts between those formats.
    /// </summary>
    public class CaptureWnd : Form
    {
        public ToolStripMenuItem bINToolStripMenuItem1;
        public ToolStripMenuItem hEXToolStripMenuItem1;
        public ToolStripMenuItem dECToolStripMenuItem1;

        public CaptureWnd()
        {
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem format = new ToolStripMenuItem("Format");
            this.bINToolStripMenuItem1 = new ToolStripMenuItem("BIN", null, Format_Click);
            this.hEXToolStripMenuItem1 = new ToolStripMenuItem("HEX", null, Format_Click);
            this.dECToolStripMenuItem1 = new ToolStripMenuItem("DEC", null, Format_Click);
            this.bINToolStripMenuItem1.Checked = true;
            format.DropDownItems.AddRange(new ToolStripItem[] { bINToolStripMenuItem1, hEXToolStripMenuItem1, dECToolStripMenuItem1 });
            menu.Items.Add(format);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            this.Text = "Capture Window";
        }

        private void Format_Click(object sender, EventArgs e)
        {
            bINToolStripMenuItem1.Checked = sender == bINToolStripMenuItem1;
            hEXToolStripMenuItem1.Checked = sender == hEXToolStripMenuItem1;
            dECToolStripMenuItem1.Checked = sender == dECToolStripMenuItem1;
        }

        /// <summary>
        /// Pads bits on the left to whole bytes and puts a space between the bytes, so "1" gives
        /// "00000001".
        /// </summary>
        public string FormatIntoEight(string bits)
        {
            bits = bits.PadLeft((bits.Length + 7) / 8 * 8, '0');
            List<string> bytes = new List<string>();
            for (int i = 0; i < bits.Length; i += 8)
            {
                bytes.Add(bits.Substring(i, 8));
            }
            return String.Join(" ", bytes);
        }

        /// <summary>
        /// "00000001 10110000" gives "0x01B0": two hex digits a byte.
        /// </summary>
        public string BinToHex(string bits)
        {
            string hex = "0x";
            foreach (string eight in bits.Split(' '))
            {
                hex += Convert.ToByte(eight, 2).ToString("X2");
            }
            return hex;
        }

        public long BinToDecimal(string bits)
        {
            return Convert.ToInt64(bits.Replace(" ", ""), 2);
        }

        /// <summary>
        /// The bits of a hex number, as many as the register's bytes hold.
        /// </summary>
        public string HexToBin(string hex, int bytes)
        {
            return DecimalToBin(Convert.ToInt64(hex, 16), bytes);
        }

        /// <summary>
        /// The low bytes * 8 bits of value, most significant first.
        /// </summary>
        public string DecimalToBin(long value, int bytes)
        {
            string bits = Convert.ToString(value, 2).PadLeft(bytes * 8, '0');
            return bits.Substring(bits.Length - bytes * 8);
        }
    }
}
