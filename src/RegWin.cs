using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RegisterWindowBuilder
{
    /// <summary>
    /// The main window: an MDI container with one register window (CellFrame) per opened
    /// register map, and the capture window while it is open.
    /// </summary>
    public class RegWin : Form
    {
        /// <summary>
        /// The open capture window, or null while none is open.
        /// </summary>
        public CaptureWnd capture_regwin;

        /// <summary>
        /// One register of a map. Addresses stay as written in the map, since the generated code
        /// uses them as C# literals. The field lists run most significant field first, and the
        /// settings of all the register's fields follow one another in file order.
        /// </summary>
        public class RegisterInfo
        {
            public string Name { get; set; }
            public string Alias { get; set; }
            public string Address_Start { get; set; }
            public string Address_Stop { get; set; }
            public int Read { get; set; }
            public int Write { get; set; }
            public int Bitlength { get; set; }
            public List<string> FieldNames { get; set; } = new List<string>();
            public List<string> FieldType { get; set; } = new List<string>();
            public List<string> Length { get; set; } = new List<string>();
            public List<string> Value { get; set; } = new List<string>();
            public List<string> SettingsTags { get; set; } = new List<string>();
            public List<string> SettingsValues { get; set; } = new List<string>();
        }

        public RegWin()
        {
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open Register Map...", null, delegate { ShowFileDialog(new OpenFileDialog(), OpenRegisterMap); });
            file.DropDownItems.Add("Save Settings...", null, delegate { ShowFileDialog(new SaveFileDialog(), SaveSettings); });
            file.DropDownItems.Add("Load Settings...", null, delegate { ShowFileDialog(new OpenFileDialog(), LoadSettings); });
            ToolStripMenuItem view = new ToolStripMenuItem("View");
            view.DropDownItems.Add("Capture Window", null, delegate { ShowCaptureWindow(); });
            view.DropDownItems.Add("Sequencer", null, delegate
            {
                if (ActiveMdiChild is CellFrame)
                {
                    ((CellFrame)ActiveMdiChild).CreateTheSequencerWindow();
                }
            });
            menu.Items.AddRange(new ToolStripItem[] { file, view });
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            this.IsMdiContainer = true;
            this.ClientSize = new System.Drawing.Size(1100, 650);
            this.Text = "RegisterWindowBuilder";
        }

        private void ShowFileDialog(FileDialog dialog, Action<string> use)
        {
            using (dialog)
            {
                dialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                // The run-time compile finds its libraries in the current directory.
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    use(dialog.FileName);
                }
            }
        }

        private void ShowCaptureWindow()
        {
            if (capture_regwin == null)
            {
                capture_regwin = new CaptureWnd();
                capture_regwin.Owner = this;
                capture_regwin.FormClosed += delegate { capture_regwin = null; };
            }
            capture_regwin.Show();
            capture_regwin.Activate();
        }

        /// <summary>
        /// Reads the map into one RegisterInfo per registerData element, then shows its register
        /// window: a CellFrame named after the file and titled with the chip name.
        /// </summary>
        public void OpenRegisterMap(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement map = doc.DocumentElement;
            List<Object> registers = new List<Object>();
            foreach (XmlElement data in map.GetElementsByTagName("registerData"))
            {
                RegisterInfo info = new RegisterInfo();
                info.Name = data.GetAttribute("name");
                info.Alias = data.GetAttribute("alias");
                info.Address_Start = data.GetAttribute("addressStart");
                info.Address_Stop = data.GetAttribute("addressStop");
                info.Read = int.Parse(data.GetAttribute("read"));
                info.Write = int.Parse(data.GetAttribute("write"));
                info.Bitlength = int.Parse(data.GetAttribute("bitlength"));
                foreach (XmlElement field in data.GetElementsByTagName("field"))
                {
                    info.FieldNames.Add(field.GetAttribute("fname"));
                    info.Length.Add(field.GetAttribute("length"));
                    info.FieldType.Add(field.GetAttribute("type"));
                    info.Value.Add(field.GetAttribute("value"));
                    foreach (XmlElement setting in field.GetElementsByTagName("setting"))
                    {
                        info.SettingsTags.Add(setting.GetAttribute("tag"));
                        info.SettingsValues.Add(setting.GetAttribute("value"));
                    }
                }
                registers.Add(info);
            }

            CellFrame frame = new CellFrame();
            frame.Name = Path.GetFileName(path);
            frame.Text = map.GetAttribute("chipname");
            frame._Communication = map.GetAttribute("communication");
            frame._I2C_address = Convert.ToInt32(map.GetAttribute("i2cAddress"), 16);
            frame.RegAddress_Size = int.Parse(map.GetAttribute("regAddressSize"));
            frame.MdiParent = this;
            frame.WindowState = FormWindowState.Maximized;
            frame.Show();
            // A map whose code does not compile closes this window and leaves no assembly.
            frame.CreateTheCode(path, frame.Name, registers);
            if (frame.GetTheRegisterAssembly() != null)
            {
                frame.CreateTheRegisterWindow(registers);
            }
        }

        /// <summary>
        /// Writes the active register window's field values inside a registerMap element that
        /// names its chip.
        /// </summary>
        public void SaveSettings(string path)
        {
            CellFrame frame = ActiveMdiChild as CellFrame;
            if (frame == null)
            {
                return;
            }
            XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("registerMap");
            writer.WriteAttributeString("chipname", frame.Text);
            frame.SaveProject(writer);
            writer.WriteEndElement();
            writer.Close();
        }

        public void LoadSettings(string path)
        {
            CellFrame frame = ActiveMdiChild as CellFrame;
            if (frame != null)
            {
                using (XmlTextReader reader = new XmlTextReader(path))
                {
                    frame.LoadSettings(reader, frame.Text);
                }
            }
        }
    }
}
