using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Analog.ADIUSBi.ADIUSBi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegisterWindowBuilder.Tests
{
    /// <summary>
    /// Opens maps through RegWin as the program does, finds the window's controls, answers
    /// message boxes, and asks the device stand-in what it holds.
    /// </summary>
    static class Harness
    {
        /// <summary>
        /// A new main window, the first open form as in the program: capture windows that
        /// earlier tests left open are closed.
        /// </summary>
        public static RegWin Start()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            RegWin win = new RegWin();
            win.Show();
            return win;
        }

        public static CellFrame Open(RegWin win, string path)
        {
            win.OpenRegisterMap(path);
            return (CellFrame)win.ActiveMdiChild;
        }

        /// <summary>
        /// Writes a map of one register, named Reg at 0x0012, with the given fields.
        /// </summary>
        public static string Map(string fields, string communication = "I2C", string chip = "TestChip")
        {
            string path = Path.Combine(Path.GetTempPath(), chip + ".xml");
            File.WriteAllText(path, "<registerMap chipname=\"" + chip + "\" communication=\"" + communication +
                "\" i2cAddress=\"0x38\" regAddressSize=\"2\"><registerData name=\"Reg\" alias=\"R\" addressStart=\"0x0012\"" +
                " addressStop=\"0x0012\" read=\"1\" write=\"1\" bitlength=\"8\">" + fields + "</registerData></registerMap>");
            return path;
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control control in root.Controls)
            {
                if (control is T)
                    yield return (T)control;
                foreach (T inner in All<T>(control))
                    yield return inner;
            }
        }

        public static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        public static void Menu(RegWin win, string menu, string item)
        {
            ToolStripMenuItem top = win.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(i => i.Text == menu);
            top.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
        }

        /// <summary>
        /// Types text into the write box of a register, a key at a time, as the box lets it in.
        /// </summary>
        public static void Type(Control root, string register, string text)
        {
            TextBox box = Find<TextBox>(root, register + "Writetxbxw");
            foreach (char key in text)
            {
                KeyPressEventArgs press = new KeyPressEventArgs(key);
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { press });
                if (!press.Handled)
                    box.Text += key;
            }
        }

        /// <summary>
        /// Runs act, closing each message box it shows; gives the boxes' captions.
        /// </summary>
        public static List<string> Captions(Action act)
        {
            List<string> captions = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    captions.Add(box.Text);
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                timer.Dispose();
            }
            return captions;
        }

        /// <summary>
        /// What the device stand-in holds at a register address.
        /// </summary>
        public static byte[] Device(int address, int length = 1)
        {
            byte[] values = new byte[length];
            byte[] regAddress = { (byte)(address >> 8), (byte)address };
            USBi.ReadData(ref values, length, ref regAddress, length, 0x38, default(CommsFormat), 2);
            return values;
        }

        public static void SetDevice(int address, params byte[] values)
        {
            byte[] data = new byte[] { (byte)(address >> 8), (byte)address }.Concat(values).ToArray();
            USBi.WriteData(ref data, data.Length, values.Length, 0x38, default(CommsFormat), 2);
        }
    }
}
