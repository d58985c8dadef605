/*
 * Builds a tabbed Windows Forms view of a chip's registers and ties each control to a register
 * object found by reflection on the CodeBuilder's generated assembly properties. CreateTheCode
 * must run first to set C_code. CreateTheRegisterWindow then lays out one grid row per
 * RegWin.RegisterInfo, with name and address labels, read and write controls, and one control per
 * bit field bound to that field. When a bound register raises DataChanged or ReadBack, the
 * handlers pack its address and bytes and exchange them with the USBi interface chosen by
 * _Communication, _I2C_address and RegAddress_Size. SaveProject and LoadSettings move field values
 * to and from XML.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using Analog.ADIUSBi.ADIUSBi;
using EConTech.Windows.MACUI;

namespace RegisterWindowBuilder
{
    /// <summary>
    /// Grid layout: each register is one row of tbl. Column 0 holds its name and address range,
    /// column 1 the read button and box, column 2 the write button and box, and field i sits at
    /// column i + 3.
    /// </summary>
    public class CellFrame : Form
    {
        private IContainer components;
        /// <summary>
        /// Main grid. The constructor suspends its layout, and CreateTheRegisterWindow resumes it
        /// only after every row is built.
        /// </summary>
        MyTableLayout tbl;
        /// <summary>
        /// Device address passed to the USBi calls for the I2C and SPI modes; it is set through
        /// _I2C_address.
        /// </summary>
        private int _I2C_Address;
        /// <summary>
        /// Selects the transfer in the DataChanged and ReadBack handlers: "I2C", "SPI", "SPI_L" or
        /// "SPI_M". Any other value matches no case, so those handlers send and read nothing.
        /// </summary>
        private string _communication;
        /// <summary>
        /// The number of address bytes placed before the data on writes and sent on I2C, SPI_L and
        /// SPI_M reads.
        /// </summary>
        private int _NumRegAddrBytes = 2;
        /// <summary>
        /// Read text boxes, one per register in row order. btn_Click finds its box here by the name
        /// "&lt;register&gt;Readtxbx".
        /// </summary>
        private List<TextBox> list_txtbx_read = new List<TextBox>();
        /// <summary>
        /// Write text boxes, one per register. btnw_Click and decw_rad_CheckedChanged find them by
        /// the name "&lt;register&gt;Writetxbxw".
        /// </summary>
        private List<TextBox> list_txtbx_write = new List<TextBox>();
        /// <summary>
        /// Radio buttons for each display format, one per register in each list, added in row
        /// order. list_write_rad_dec is the list searched by decw_rad_CheckedChanged.
        /// </summary>
        private List<RadioButton> list_read_rad_dec = new List<RadioButton>();
        private List<RadioButton> list_read_rad_bin = new List<RadioButton>();
        private List<RadioButton> list_read_rad_hex = new List<RadioButton>();
        private List<RadioButton> list_write_rad_dec = new List<RadioButton>();
        private List<RadioButton> list_write_rad_bin = new List<RadioButton>();
        private List<RadioButton> list_write_rad_hex = new List<RadioButton>();
        /// <summary>
        /// Register descriptions from the last CreateTheRegisterWindow call, which SaveProject
        /// iterates. Each entry must be a RegWin.RegisterInfo, or the foreach cast throws.
        /// </summary>
        private List<Object> GeneralRegisterInfo = new List<Object>();
        /// <summary>
        /// Current register for LoadSettings, kept across reader steps so each "field" element goes
        /// to the last "registerData" element seen.
        /// </summary>
        private Analog.FixInt.Register reg;
        /// <summary>
        /// Character sets for String.TrimEnd, each holding the letters of a control-name suffix.
        /// TrimEnd treats them as a set of characters, not as an ordered suffix.
        /// </summary>
        private char[] MyChar_Btn = { 'W', 'r', 'i', 't', 'e', 'b', 't', 'n', 'w' };
        private char[] MyChar_rad_bin = { 'W', 'r', 'i', 't', 'e', 'b', 'i', 'n', 'w', '_', 'r', 'a', 'd' };
        private char[] MyChar_rad_dec = { 'W', 'r', 'i', 't', 'e', 'd', 'e', 'c', 'w', '_', 'r', 'a', 'd' };
        private char[] MyChar_rad_hex = { 'W', 'r', 'i', 't', 'e', 'h', 'e', 'x', 'w', '_', 'r', 'a', 'd' };
        private char[] MyChar_txt = { 'W', 'r', 'i', 't', 'e', 't', 'x', 'b', 'x', 'w' };
        /// <summary>
        /// Set to the register's DataString on each DataChanged write.
        /// </summary>
        private string validate;
        /// <summary>
        /// Set to 1 at the start of each read back.
        /// </summary>
        private int flag;
        private TabControl TaskTabCtrl;
        /// <summary>
        /// Container of the most recent check box field; it is reassigned for each one.
        /// </summary>
        private MyTableLayout innerTble;
        /// <summary>
        /// Created by CreateTheCode. Its _assembly_properties object is the reflection target for
        /// every register lookup, so CreateTheCode must run before any method that reads it.
        /// </summary>
        private CodeBuilder C_code;
        /// <summary>
        /// Cleared by btn_Click before each read back.
        /// </summary>
        private bool _isread;
        /// <summary>
        /// Backing store of RegAddress_Size, which is passed as the last argument of the I2C write
        /// and read calls.
        /// </summary>
        private int regaddress_size;

        /// <summary>
        /// Disposes the component container when disposing is true, then lets Form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the form's base size and font scaling. AutoScroll lets the window scroll when the
        /// grid is larger than it.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "CellFrame";
            this.Text = "CellFrame";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates the grid and the tab control but adds neither to the form.
        /// CreateTheRegisterWindow or CreateTheSequencerWindow adds the tab control the first time
        /// either one runs.
        /// </summary>
        public CellFrame()
        {
            InitializeComponent();
            #region TableLayout Panel
            this.tbl = new MyTableLayout();
            // Layout stays suspended until the end of CreateTheRegisterWindow, so adding many
            // cells does not start a layout pass for each one.
            this.tbl.SuspendLayout();
            this.tbl.CellBorderStyle = TableLayoutPanelCellBorderStyle.Inset;
            this.tbl.Dock = DockStyle.Fill;
            this.tbl.AutoScroll = true;
            #endregion
            #region Tab Control

            this.TaskTabCtrl = new TabControl();
            this.TaskTabCtrl.Dock = DockStyle.Fill;
            #endregion
        }

        /// <summary>
        /// Builds one tab holding the register grid from R, with one row per register, and binds
        /// each field control to the register property of the same name, upper-cased with
        /// underscores. Each entry of R must be a RegWin.RegisterInfo, and each register must exist
        /// as a property on C_code._assembly_properties, or the cast or InvokeMember throws.
        /// </summary>
        public void CreateTheRegisterWindow(List<Object> R)
        {
            TabPage tabpage = new TabPage();
            // this.Name must contain a '.', because the title uses the text before the last one.
            // For example, a form named "chip.xml" gets "Register Window For chip".
            tabpage.Text = "Register Window For " + this.Name.Substring(0, this.Name.LastIndexOf('.'));
            // Kept so that SaveProject writes out this same list.
            GeneralRegisterInfo = R;
            this.tbl.RowCount = R.Count;
            this.tbl.BackColor = Color.LightGray;

            // The generated object whose properties are the registers; every field below looks up
            // its register here by reflection.
            object assy = C_code._assembly_properties;


            Analog.FixInt.BaseBitsField baseBits;
            Object temp;
            // Grid row of the current register; it goes up by one at the end of each pass of the
            // loop.
            int register_counter =0;
            
            // The foreach casts each element, so any entry that is not a RegWin.RegisterInfo
            // throws InvalidCastException.
            foreach (RegWin.RegisterInfo ri in R)
            {
                #region register labeler
                Label rl = new Label();
                rl.AutoSize = true;
                rl.Text = ri.Name;

                Label ral = new Label();
                ral.AutoSize = true;
                // Shows the register's address range as "start - stop", using each value's
                // ToString form.
                ral.Text = ri.Address_Start.ToString() + " - " + ri.Address_Stop.ToString();

                MyTableLayout labels = new MyTableLayout();
                labels.SuspendLayout();
                labels.AutoSize = true;
                labels.Controls.Add(rl, 0, 0);
                labels.Controls.Add(ral, 0, 1);
                // The name and address labels go in column 0 of this register's row.
                this.tbl.Controls.Add(labels, 0, register_counter);
                labels.ResumeLayout();
                #endregion

                this.tbl.AutoSize = true;
                this.tbl.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                // element_counter indexes ri.SettingsTags across the whole register. A toggle,
                // failed toggle or list field consumes 2^Length tags, and a reserved field consumes
                // one. A 1-bit toggle at 0 uses tags 0 and 1, so the next field starts at 2.
                int element_counter = 0;
                for (int i = 0; i < ri.FieldNames.Count; i++)
                {
                    // FieldType picks the control. A type that matches no case adds nothing to the
                    // grid and leaves element_counter where it was.
                    switch (ri.FieldType[i])
                    {
                        case "CheckBox":
                            #region --------------------- For Check Boxes with Text Changes -----------------------

                            #region define objects

                            RegCheckBox ckbx = new RegCheckBox();
                            Label ckbxlbl = new Label();
                            innerTble = new MyTableLayout();
                            innerTble.SuspendLayout();
                            innerTble.AutoSize = true;

                            #endregion

                            #region edit objects

                            // Spaces become underscores so the control name is a single
                            // identifier. The same rule, plus upper case, maps ri.Name to the
                            // register property name.
                            ckbx.Name = ri.FieldNames[i].Replace(' ','_') + "ckbx";
                            // Starts on the tag at element_counter, which is the text for the
                            // unchecked state. ckbx_CheckedChanged switches to the next tag when
                            // the box is checked.
                            ckbx.Text = ri.SettingsTags[element_counter];
                            ckbx.Appearance = Appearance.Button;
                            ckbx.BackColor = Color.IndianRed;
                            // DefaultValue is the field's starting value from ri.Value. It is
                            // compared with the checked state to color the field's cell when the
                            // two differ.
                            ckbx.DefaultValue = System.Convert.ToInt32(ri.Value[i]);
                            // Read-only registers (Write == 0) get a disabled toggle here, and a
                            // disabled Write button further down.
                            if (ri.Write == 0)
                            {
                                ckbx.Enabled = false;

                            }
                            ckbxlbl.Text = ri.FieldNames[i];
                            ckbxlbl.AutoSize = true;
                            ckbx.AutoSize = true;

                            ckbx.CheckedChanged +=new EventHandler(ckbx_CheckedChanged);
                            // The whole tag list is kept on the control, and TagPointer and
                            // NextTagPointer pick this field's two entries from it.
                            ckbx.Names = ri.SettingsTags;

                            // Looks up the register as an instance property of the generated
                            // object, named by the register name in upper case with spaces
                            // replaced by underscores. InvokeMember throws if no such property
                            // exists.
                            temp = assy.GetType().InvokeMember(ri.Name.Replace(' ', '_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
                            // The `as` cast yields null if the register is not a BaseBitsField,
                            // and the subscription on the next line would then throw. Each handler
                            // is removed before it is added, so a register with several field
                            // controls is written and read once per change, not once per control.
                            baseBits = temp as Analog.FixInt.BaseBitsField;
                            baseBits.DataChanged -= new EventHandler(_invoked_register_DataChanged);
                            baseBits.DataChanged += new EventHandler(_invoked_register_DataChanged);
                            ((Analog.FixInt.Register)temp).ReadBack -= new EventHandler(_invoked_register_ReadBack);
                            ((Analog.FixInt.Register)temp).ReadBack += new EventHandler(_invoked_register_ReadBack);

                            // Tag for the unchecked state, with the next tag for the checked
                            // state. A field starting at tag 4 uses tags 4 and 5.
                            ckbx.TagPointer = element_counter;
                            ckbx.NextTagPointer = element_counter+1;

                            innerTble.Controls.Add(ckbxlbl, 0, 0);
                            innerTble.Controls.Add(ckbx, 0, 1);
                            // Field i goes to column i + 3, after the name, read and write
                            // columns.
                            this.tbl.Controls.Add(innerTble, i + 1 + 2, register_counter);
                            innerTble.ResumeLayout();

                            // The count is taken right after the Add, so ControlIndex - 1 is
                            // innerTble's index in tbl.Controls. The CheckedChanged handler colors
                            // that cell.
                            ckbx.ControlIndex = tbl.Controls.Count;

                            element_counter = element_counter + Convert.ToInt32(Math.Pow(2, Convert.ToInt32(ri.Length[i])));

                            (((Analog.FixInt.Register)temp).GetField(ri.FieldNames[i]) as Analog.FixInt.BoolField).BindDataBool(ckbx);

                            #endregion

                            #endregion ---------------------- Check Boxes -------------------------------

                            break;
                        case "ComboBox":
                            #region -------------------- Combo box  -----------------------
                            // Combo box field. Its items and selection come from the IntListField
                            // binding below.
                            ComboBox cmbx = new ComboBox();
                            Label cmbxlbl = new Label();

                            cmbxlbl.AutoSize = true;
                            cmbxlbl.Text = ri.FieldNames[i];
                            cmbx.Name = ri.FieldNames[i].Replace(' ', '_') + "cmbx";

                            #region hook up to register fields
                            temp = assy.GetType().InvokeMember(ri.Name.Replace(' ', '_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
                            baseBits = temp as Analog.FixInt.BaseBitsField;
                            baseBits.DataChanged -= new EventHandler(_invoked_register_DataChanged);
                            baseBits.DataChanged += new EventHandler(_invoked_register_DataChanged);
                            ((Analog.FixInt.Register)temp).ReadBack -= new EventHandler(_invoked_register_ReadBack);
                            ((Analog.FixInt.Register)temp).ReadBack += new EventHandler(_invoked_register_ReadBack);
                            #endregion
                            MyTableLayout comboTable = new MyTableLayout();
                            comboTable.SuspendLayout();
                            comboTable.AutoSize = true;
                            comboTable.Controls.Add(cmbxlbl, 0, 0);
                            comboTable.Controls.Add(cmbx, 0, 1);
                            this.tbl.Controls.Add(comboTable, i + 1 + 2, register_counter);
                            comboTable.ResumeLayout();
                            // A 2-bit list field moves element_counter on by 4.
                            element_counter = element_counter + (Convert.ToInt32(Math.Pow(2, Convert.ToInt32(ri.Length[i]))));

                            (((Analog.FixInt.Register)temp).GetField(ri.FieldNames[i]) as Analog.FixInt.IntListField).BindDataName(cmbx); 
                            #endregion --------------------------- Combo Box -------------------------------

                            break;
                        case "NumericTxbx":
                            #region---------------------------- Numeric Text box ---------------------------
                            // Numeric field bound to an IntField. Unlike the toggle and list
                            // cases, it does not move element_counter.
                            NumericUpDown numbrtxbx = new NumericUpDown();
                            Label numbrlbl = new Label();
                            numbrlbl.AutoSize = true;
                            numbrlbl.Text = ri.FieldNames[i];
                            numbrtxbx.Name = ri.FieldNames[i].Replace(' ', '_') + "nmtxbx";
                            // The range ends at the largest value the field holds, and at 65535
                            // for a field of 16 bits or more.
                            numbrtxbx.Maximum = new decimal(Math.Min(65535, Math.Pow(2, Convert.ToInt32(ri.Length[i])) - 1));
                            numbrtxbx.Minimum = new decimal(0);

                            #region hook up to register fields
                            temp = assy.GetType().InvokeMember(ri.Name.Replace(' ', '_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
                            baseBits = temp as Analog.FixInt.BaseBitsField;
                            baseBits.DataChanged -= new EventHandler(_invoked_register_DataChanged);
                            baseBits.DataChanged += new EventHandler(_invoked_register_DataChanged);
                            ((Analog.FixInt.Register)temp).ReadBack -= new EventHandler(_invoked_register_ReadBack);
                            ((Analog.FixInt.Register)temp).ReadBack += new EventHandler(_invoked_register_ReadBack);
                            #endregion
                            MyTableLayout numericTable = new MyTableLayout();
                            numericTable.SuspendLayout();
                            numericTable.AutoSize = true;
                            numericTable.Controls.Add(numbrlbl, 0, 0);
                            numericTable.Controls.Add(numbrtxbx, 0, 1);
                            // Placed in column i + 3, like every other field control.
                            this.tbl.Controls.Add(numericTable, i + 1 + 2, register_counter);
                            numericTable.ResumeLayout();

                            (((Analog.FixInt.Register)temp).GetField(ri.FieldNames[i]) as Analog.FixInt.IntField).BindDataDecimal(numbrtxbx);
                            #endregion -------------------- Numeric Up Down Combo Box --------------------
                            break;
                        case "Slider":
                            #region ------------------- Slider ------------------
                            // Slider field. Like the toggle's, its DefaultValue is the starting
                            // value from ri.Value and is compared on each change to color the
                            // cell.
                            MACTrackBar macbx = new MACTrackBar();
                            MyTableLayout sliderTable = new MyTableLayout();
                            sliderTable.SuspendLayout();
                            macbx.DefaultValue = Convert.ToInt32(ri.Value[i]);
                            macbx.BackColor = Color.Transparent;
                            macbx.BorderColor = SystemColors.ActiveBorder;
                            macbx.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
                            macbx.ForeColor = System.Drawing.Color.FromArgb(123, 125, 123);
                            macbx.IndentHeight = 6;
                            // The slider range grows with the field length. Length 3 gives Maximum
                            // 7, the largest value the field holds, and the next lines put ticks at
                            // every 3.
                            macbx.Maximum = Convert.ToInt32(Math.Pow(2, Convert.ToInt32(ri.Length[i]))) - 1;
                            macbx.Minimum = 0;
                            macbx.Name = ri.FieldNames[i].Replace(' ', '_') + "macSldr";
                            macbx.Size = new System.Drawing.Size(100, 47);
                            macbx.TickColor = System.Drawing.Color.FromArgb(148, 146, 148);
                            macbx.TickHeight = 4;
                            macbx.TrackerColor = System.Drawing.Color.IndianRed;
                            macbx.TrackerSize = new System.Drawing.Size(16, 16);
                            macbx.TrackLineColor = System.Drawing.Color.FromArgb(90, 93, 90);
                            macbx.TrackLineHeight = 3;
                            // For a 1-bit field, Maximum is 1 and integer division gives
                            // TickFrequency 0.
                            macbx.TickFrequency = macbx.Maximum / 2;

                            // The tracker turns dark red while the mouse button is down and back
                            // to indian red on release.
                            macbx.MouseDown += new MouseEventHandler(mac_MouseDown);
                            macbx.MouseUp += new MouseEventHandler(mac_MouseUp);
                            // Stored on the slider so mac_ValueChanged can find the register by
                            // reflection without the RegisterInfo.
                            macbx.RegisterName = ri.Name.Replace(' ', '_').ToUpper();
                            // Index into reg.Fields, counted from the end. With 4 fields, field i
                            // = 0 gets 3 and field i = 3 gets 0.
                            macbx.Field = ri.FieldNames.Count - (i+1);


                            #region hook up to register fields
                            temp = assy.GetType().InvokeMember(ri.Name.Replace(' ', '_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
                            baseBits = temp as Analog.FixInt.BaseBitsField;
                            baseBits.DataChanged -= new EventHandler(_invoked_register_DataChanged);
                            baseBits.DataChanged += new EventHandler(_invoked_register_DataChanged);
                            ((Analog.FixInt.Register)temp).ReadBack -= new EventHandler(_invoked_register_ReadBack);
                            ((Analog.FixInt.Register)temp).ReadBack += new EventHandler(_invoked_register_ReadBack);
                            #endregion

                            Label sliderLbl = new Label();
                            sliderLbl.AutoSize = true;
                            sliderLbl.Text = ri.FieldNames[i];
                            sliderTable.AutoSize = true;
                            sliderTable.Controls.Add(sliderLbl, 0, 0);
                            sliderTable.Controls.Add(macbx, 0, 1);
                            this.tbl.Controls.Add(sliderTable, i + 1 + 2, register_counter);
                            sliderTable.ResumeLayout();

                            // As with check boxes, ControlIndex - 1 is sliderTable's index in
                            // tbl.Controls.
                            macbx.ControlIndex = this.tbl.Controls.Count ;
                           
                            (((Analog.FixInt.Register)temp).GetField(ri.FieldNames[i]) as Analog.FixInt.IntField).BindData(macbx, "Value");

                            // mac_ValueChanged writes each new slider value into the field and
                            // recolors the cell.
                            macbx.ValueChanged += new ValueChangedHandler(mac_ValueChanged);
                            #endregion
                            break;
                        // Reserved field: a red label with no binding, and one settings tag
                        // skipped.
                        case "null":
                            #region ---------------- For Reserved ---------------
                            // A reserved field reached at tag 5 moves the counter to 6.
                            element_counter++;
                            Label r_lbl = new Label();
                            r_lbl.AutoSize = true;
                            r_lbl.Text = "-- Reserved --";
                            r_lbl.ForeColor = Color.Red;
                            this.tbl.Controls.Add(r_lbl, i + 1 + 2, register_counter);
                            #endregion ------------------- Reserved -----------------
                            break;
                        // Failed field: a red error label with no binding.
                        case "RegisterError":
                            #region------------------ Error occured on processing register field ----------------
                            // A failed toggle still used 2^Length settings in CodeBuilder.
                            element_counter = element_counter + Convert.ToInt32(Math.Pow(2, Convert.ToInt32(ri.Length[i])));
                            Label err_lbl = new Label();
                            err_lbl.AutoSize = true;
                            err_lbl.Text = "-- ERROR ON THIS BITFIELD --";
                            err_lbl.ForeColor = Color.Red;
                            this.tbl.Controls.Add(err_lbl, i + 1 + 2, register_counter);
                            #endregion
                            break;
                    }

                }


                #region  ------------------- For Read Back button controls ----------------------------

                // Read controls go in column 1. The button reads the register and shows its value
                // in the read-only box under it.
                TextBox rtb = new TextBox();
                Button readbtn = new Button();
                readbtn.AutoSize = true;
                MyTableLayout readTable = new MyTableLayout();
                readTable.SuspendLayout();
                readTable.AutoSize = true;

                rtb.Name = ri.Name.Replace(' ', '_') + "Readtxbx";
                rtb.ReadOnly = true;
                // Added in row order, one per register.
                list_txtbx_read.Add(rtb);

                readbtn.Name = ri.Name.Replace(' ', '_') + "Readbtn";
                readbtn.Text = "Read";
                readbtn.Click += new EventHandler(btn_Click);

                RadioButton bin_rad = new RadioButton();
                bin_rad.Name = ri.Name.Replace(' ', '_') + "Readbin_rad";
                // Binary starts checked in both groups. The formats that read and write actually
                // use come from the capture window menu, not from these buttons.
                bin_rad.Checked = true;
                bin_rad.Text = "Binary";
                bin_rad.CheckedChanged += new EventHandler(bin_rad_CheckedChanged);
                list_read_rad_bin.Add(bin_rad);

                RadioButton dec_rad = new RadioButton();
                dec_rad.Name = ri.Name.Replace(' ', '_') + "Readdec_rad";
                dec_rad.Checked = false;
                dec_rad.Text = "Decimal";
                dec_rad.CheckedChanged += new EventHandler(dec_rad_CheckedChanged);
                list_read_rad_dec.Add(dec_rad);


                RadioButton hex_rad = new RadioButton();
                hex_rad.Name = ri.Name.Replace(' ', '_') + "Readhex_rad";
                hex_rad.Checked = false;
                hex_rad.Text = "Hexadecimal";
                hex_rad.CheckedChanged += new EventHandler(hex_rad_CheckedChanged);
                list_read_rad_hex.Add(hex_rad);

                readTable.Controls.Add(readbtn, 0, 0);
                readTable.Controls.Add(rtb, 0, 1);
                this.tbl.Controls.Add(readTable, 1, register_counter);
                readTable.ResumeLayout();
                #endregion -------------------------- Read Back Controls ------------------
                #region  ------------------ For Write button controls ----------------------

                // Write controls go in column 2. The button parses the box in the current display
                // mode and assigns the result to the register's DataString.
                TextBox wtb = new TextBox();
                Button writebtn = new Button();
                writebtn.AutoSize = true;
                if (ri.Write == 0)
                {
                    writebtn.Enabled = false;
                }

                MyTableLayout writeTable = new MyTableLayout();
                writeTable.SuspendLayout();
                writeTable.AutoSize = true;

                wtb.Name = ri.Name.Replace(' ', '_') + "Writetxbxw";
                // The key filter allows only the characters of the current display mode.
                wtb.KeyPress += new KeyPressEventHandler(txtbxw_KeyPress);
                // Limits input to Bitlength characters, one per bit in binary mode, so a 16-bit
                // register accepts at most 16 characters.
                wtb.MaxLength = ri.Bitlength;
                list_txtbx_write.Add(wtb);

                writebtn.Name = ri.Name.Replace(' ', '_') + "Writebtnw";
                writebtn.Text = "Write";
                writebtn.Click += new EventHandler(btnw_Click);

                RadioButton binw_rad = new RadioButton();
                binw_rad.Name = ri.Name.Replace(' ', '_') + "Writebinw_rad";
                binw_rad.Checked = true;
                binw_rad.Text = "Binary";
                binw_rad.CheckedChanged += new EventHandler(binw_rad_CheckedChanged);
                list_write_rad_bin.Add(binw_rad);

                RadioButton decw_rad = new RadioButton();
                decw_rad.Name = ri.Name.Replace(' ', '_') + "Writedecw_rad";
                decw_rad.Checked = false;
                decw_rad.Text = "Decimal";
                decw_rad.CheckedChanged += new EventHandler(decw_rad_CheckedChanged);
                list_write_rad_dec.Add(decw_rad);


                RadioButton hexw_rad = new RadioButton();
                hexw_rad.Name = ri.Name.Replace(' ', '_') + "Writehexw_rad";
                hexw_rad.Checked = false;
                hexw_rad.Text = "Hexadecimal";
                hexw_rad.CheckedChanged += new EventHandler(hexw_rad_CheckedChanged);
                list_write_rad_hex.Add(hexw_rad);



                writeTable.Controls.Add(writebtn, 0, 0);
                writeTable.Controls.Add(wtb, 0, 1);
                this.tbl.Controls.Add(writeTable, 2, register_counter);
                writeTable.ResumeLayout();
                #endregion ----------------------- Write Controls -------------------

                register_counter++;

            }

            // tbl goes on the new page, and that page becomes the selected one. The tab control is
            // added to the form only if it is not there yet.
            tabpage.Controls.Add(tbl);
            this.TaskTabCtrl.TabPages.Add(tabpage);
            this.TaskTabCtrl.SelectedTab = tabpage;
            if (!(this.Controls.Contains(this.TaskTabCtrl)))
            {
            this.Controls.Add(this.TaskTabCtrl);
            };
            // Ends the suspension started in the constructor, so the grid lays out all rows in one
            // pass.
            this.tbl.ResumeLayout();
        }

        /// <summary>
        /// Adds an empty sequencer page and selects it. The tab control is added to the form if no
        /// earlier call has added it.
        /// </summary>
        public void CreateTheSequencerWindow()
        {
            TabPage tabpage = new TabPage();
            tabpage.Text = "Sequencer For THIS IC";
            this.TaskTabCtrl.TabPages.Add(tabpage);
            this.TaskTabCtrl.SelectedTab = tabpage;
            if (!(this.Controls.Contains(this.TaskTabCtrl)))
            {
                this.Controls.Add(this.TaskTabCtrl);
            };
        }
        private void mac_MouseUp(object sender, MouseEventArgs e)
        {
            ((MACTrackBar)sender).TrackerColor = Color.IndianRed;
        
        }

        private void mac_MouseDown(object sender, MouseEventArgs e)
        {
            ((MACTrackBar)sender).TrackerColor = Color.DarkRed;
        }

        /// <summary>
        /// Recolors the slider's cell by comparing the new value with its starting value. It then
        /// writes the value into the register field picked by the reversed Field index.
        /// </summary>
        private void mac_ValueChanged(object sender, decimal value)
        {
            object assy = C_code._assembly_properties;

            // The register is found by the name stored on the slider when the grid was built.
            object temp = assy.GetType().InvokeMember(((MACTrackBar)sender).RegisterName, BindingFlags.DeclaredOnly | BindingFlags.Public  | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);

            Analog.FixInt.Register reg = temp as Analog.FixInt.Register;

            // Dark sea green marks a value that differs from the one loaded at build time; light
            // gray marks one that matches it.
            if (((MACTrackBar)sender).DefaultValue != value)
            {
                // change color 
                this.tbl.Controls[((MACTrackBar)sender).ControlIndex - 1].BackColor = Color.DarkSeaGreen;
            
            }
            else 
            {
                // change color
                this.tbl.Controls[((MACTrackBar)sender).ControlIndex - 1].BackColor = Color.LightGray;
    
            }

            (reg.Fields[((MACTrackBar)sender).Field] as Analog.FixInt.IntField).Data = (int)value;    

        }

        /// <summary>
        /// Reads a string of digits as base 2, starting from the last character and doubling the
        /// place value each step. "1011" gives 1 + 2 + 0 + 8 = 11. An empty string gives 0, and a
        /// character that is not a digit makes Convert.ToInt16 throw FormatException.
        /// </summary>
        private int BinToInt(string binaryNumber)
        {
            int PlaceMarker = 1;
            int DecimalValue = 0;
            for (int i = binaryNumber.Length - 1; i >= 0; i--)
            {
                int Temp = System.Convert.ToInt16(binaryNumber[i].ToString());
                DecimalValue = DecimalValue + (Temp * PlaceMarker);
                PlaceMarker = PlaceMarker * 2;
            }
            return DecimalValue;
        }

        /// <summary>
        /// Writes one registerData element per register in GeneralRegisterInfo. Its attributes are
        /// the name, alias, address range, read and write flags and bit length. Inside it goes one
        /// field element per field, holding fname, length, type and the field's current value.
        /// LoadSettings reads back the name, fname, type and value attributes.
        /// </summary>
        public void SaveProject(XmlTextWriter temp_file)
        {
            foreach (RegWin.RegisterInfo ri in this.GeneralRegisterInfo)
            {
                temp_file.WriteStartElement("registerData");

                temp_file.WriteStartAttribute("name", "");
                temp_file.WriteString(ri.Name);
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("alias", "");
                temp_file.WriteString(ri.Alias);
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("addressStart", "");
                temp_file.WriteString(ri.Address_Start.ToString());
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("addressStop", "");
                temp_file.WriteString(ri.Address_Stop.ToString());
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("read", "");
                temp_file.WriteString(ri.Read.ToString());
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("write", "");
                temp_file.WriteString(ri.Write.ToString());
                temp_file.WriteEndAttribute();

                temp_file.WriteStartAttribute("bitlength", "");
                temp_file.WriteString(ri.Bitlength.ToString());
                temp_file.WriteEndAttribute();

                for (int i = 0; i < ri.FieldNames.Count; i++)
                {
                    temp_file.WriteStartElement("field");

                    temp_file.WriteStartAttribute("fname", "");
                    temp_file.WriteString(ri.FieldNames[i]);
                    temp_file.WriteEndAttribute();

                    temp_file.WriteStartAttribute("length", "");
                    temp_file.WriteString(ri.Length[i]);
                    temp_file.WriteEndAttribute();

                    temp_file.WriteStartAttribute("type", "");
                    temp_file.WriteString(ri.FieldType[i]);
                    temp_file.WriteEndAttribute();

                    temp_file.WriteStartAttribute("value", "");

                    // Looks up the register again for every field, using the same name rule as
                    // CreateTheRegisterWindow.
                    object temp = this.C_code._assembly_properties.GetType().InvokeMember(ri.Name.Replace(' ', '_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, this.C_code._assembly_properties, null); Analog.FixInt.Register reg = temp as Analog.FixInt.Register;
                    // Reserved ("null") and failed ("RegisterError") fields have no field of their
                    // own name in the register, so "0" is stored for them.
                    if (ri.FieldType[i] != "null" && ri.FieldType[i] != "RegisterError")
                        temp_file.WriteString((reg.GetField(ri.FieldNames[i]).Data).ToString());
                    else
                        temp_file.WriteString("0");

                    temp_file.WriteEndAttribute();

                    temp_file.WriteEndElement();
                }

                temp_file.WriteEndElement();
            
            }
        
        }

        /// <summary>
        /// Scans the whole document. On a chip name mismatch, the reader is closed and the loop
        /// stops, so no register after that point is applied. The reader is closed at the end; on
        /// an exception the caller, which owns it, disposes it.
        /// </summary>
        public void LoadSettings(XmlTextReader SettingsFile, string chipname)
        {

            // The reader visits the nodes in document order, so each "field" element is handled
            // after the "registerData" element that contains it.
            while (SettingsFile.Read())
            {
                // Returns from an attribute node to its element, so Name and NodeType below
                // describe the element.
                SettingsFile.MoveToElement();
                // The chip check happens when the registerMap element is reached. registerData and
                // field elements that come before it are applied without a check.
                if (SettingsFile.Name == "registerMap" && SettingsFile.NodeType == XmlNodeType.Element)
                {
                    // check to see if this settings file contains the correct 
                    // chip.
                    string loaded_chipname = SettingsFile.GetAttribute("chipname");
                    // A file with no chipname attribute gives null here. That differs from any
                    // non-null chipname, so it counts as a mismatch.
                    if (loaded_chipname != chipname)
                    {
                        MessageBox.Show("The current file does not cointain the IC " + chipname + ". Please verify your settings file", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        SettingsFile.Close();                    
                        break;
                    }
                }
                if (SettingsFile.Name == "registerData" && SettingsFile.NodeType == XmlNodeType.Element)
                {
                    string name = SettingsFile.GetAttribute("name");
                    // Sets reg for the field elements that follow, by the same name rule used when
                    // the grid was built.
                    object temp = this.C_code._assembly_properties.GetType().InvokeMember(name.Replace(' ','_').ToUpper(), BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, this.C_code._assembly_properties, null);
                    reg = temp as Analog.FixInt.Register;
                }
                if (SettingsFile.Name == "field" && SettingsFile.NodeType == XmlNodeType.Element)
                {
                    string fieldname = SettingsFile.GetAttribute("fname");
                    // int.Parse throws FormatException on a non-integer value and
                    // ArgumentNullException when the attribute is absent. This happens before the
                    // type check, so reserved fields also need a parsable value, and SaveProject
                    // writes "0" for them.
                    int value = int.Parse(SettingsFile.GetAttribute("value"));
                    if (SettingsFile.GetAttribute("type") != "null" && SettingsFile.GetAttribute("type") != "RegisterError")
                    {
                        reg.GetField(fieldname).Data = value;
                    }
                }
            }
            SettingsFile.Close();
        }     

        /// <summary>
        /// Writes a changed register to the device. It packs the register with CreatePack, puts the
        /// register address in front as _NumRegAddrBytes big-endian bytes, and sends the buffer on
        /// the bus named in _communication. The sender must be a Register; any other sender is
        /// ignored.
        /// </summary>
        private void _invoked_register_DataChanged(object sender, EventArgs e)
        {
            Analog.FixInt.Register reg = sender as Analog.FixInt.Register;
            if (reg != null)
            {
                this.validate = reg.DataString;
                Analog.BaseLib.IC.Package package = reg.CreatePack("register", true);

                byte[] val = package.values; // holds the values to write
                int _val_len = package.values.Length; // the length of values to write
                byte[] rw_data = new byte[_val_len + this._NumRegAddrBytes]; // the buffer to write, address then values
                    int address_rw = 0;

                // Most significant byte first. With 2 address bytes and address 0x1234, rw_data
                // starts with 0x12 and then 0x34.
                for (int i1 = this._NumRegAddrBytes - 1; i1 >= 0; i1--)
                {
                    rw_data[address_rw] = (Byte)(package.address >> i1 * 8);
                    address_rw++;
                }
                // build the array to send.
                for (int i = 0; i < _val_len; i++)
                {
                    // The values follow the address, so a 2-byte address and 3 values fill indexes
                    // 2 to 4.
                    rw_data[i + _NumRegAddrBytes] = val[i];
                }

                // Each case passes the whole buffer length and the value count. I2C and SPI
                // address the device by _I2C_Address, SPI_L and SPI_M by reg.Address. Only the I2C
                // call passes RegAddress_Size.
                switch (_communication)
                {
                    case "I2C":
                        USBi.WriteData(ref rw_data, rw_data.Length, _val_len, _I2C_Address, default(CommsFormat), this.RegAddress_Size);
                        break;
                    case "SPI":
                        USBi.WriteDataSPI(ref rw_data, rw_data.Length, _val_len, _I2C_Address, CommsFormat.SPI);
                        break;
                    case "SPI_L":
                        USBi.WriteData(ref rw_data, rw_data.Length, _val_len, (int)reg.Address, CommsFormat.SPILittleEnd, true);
                        break;
                    case "SPI_M":
                        USBi.WriteData(ref rw_data, rw_data.Length, _val_len, (int)reg.Address, CommsFormat.SPIMotoloraMode, false);
                        break;
                }
            }

        }

        /// <summary>
        /// Reads a register back from the device. It builds the address bytes the same way as the
        /// write path and sizes the reply to the packed value length. Only a true return from the
        /// read call leads to reg.SetBytes; any exception from SetBytes is caught and dropped, so
        /// the handler returns normally.
        /// </summary>
        private void _invoked_register_ReadBack(object sender, EventArgs e)
        {
            Analog.FixInt.Register reg = sender as Analog.FixInt.Register;
            if (reg != null)
            {
                // The second CreatePack argument is false only when the register's MemField has
                // BytesWrite equal to 0.
                Analog.BaseLib.IC.Package package = reg.CreatePack("register", ((reg.MemField).BytesWrite == 0) ? false : true);

                this.flag = 1;
                int _val_length = package.values.Length;
                byte[] read_data = new byte[_val_length];
                byte[] address_rw = new byte[this._NumRegAddrBytes];
                int address_rw_Counter = 0;

                for (int i1 = this._NumRegAddrBytes - 1; i1 >= 0; i1--)
                {
                    address_rw[address_rw_Counter] = (Byte)(package.address >> i1 * 8);
                    address_rw_Counter++;
                }


                switch (this._communication)
                {
                    case "I2C":
                        // I2C passes the built address bytes, the device address and
                        // RegAddress_Size.
                        if (USBi.ReadData(ref read_data, _val_length, ref address_rw, _val_length, _I2C_Address, default(CommsFormat), this.RegAddress_Size))
                        {
                            try
                            {
                                reg.SetBytes(read_data, 0);
                            }
                            catch { };
                        };
                        break;
                    case "SPI":
                        // SPI reads send a single address byte: the low 8 bits of the address, so
                        // 0x1234 sends 0x34. I2C, SPI_L and SPI_M send the full _NumRegAddrBytes
                        // address built above.
                        address_rw = new byte[1];
                        address_rw[0] = (Byte)package.address;
                        if (USBi.SPIReadData(ref read_data, _val_length, ref address_rw, _val_length, _I2C_Address, CommsFormat.SPI))
                        {
                            try
                            {
                                reg.SetBytes(read_data, 0);
                            }
                            catch { };
                        };
                        break;
                    case "SPI_L":
                    case "SPI_M":
                        // SPI_L and SPI_M share one call and differ only in the CommsFormat chosen
                        // from _communication.
                        if (USBi.ReadData(ref read_data, _val_length, ref address_rw, _val_length, (int)reg.Address, this._communication == "SPI_L" ? CommsFormat.SPILittleEnd : CommsFormat.SPIMotoloraMode, true))
                        {
                            try
                            {
                                reg.SetBytes(read_data, 0);
                            }
                            catch { };
                        };
                        break;
                }
            }

        }

        /// <summary>
        /// Builds the CodeBuilder from the file name up to its first '.', so "regs.v2.xml" gives
        /// "regs". This must run before any method that reads C_code.
        /// </summary>
        public void CreateTheCode(string CurrentDir, string file_name, List<Object> Code)
        {
            string[] temp_filename = file_name.Split('.');
            this.C_code = new CodeBuilder(temp_filename[0], CurrentDir, Code);
        }

        /// <summary>
        /// Returns the object whose properties are the registers, for callers that look registers
        /// up the same way this form does.
        /// </summary>
        public Object GetTheRegisterAssembly()
        {
            return this.C_code._assembly_properties;
        }

        /// <summary>
        /// Colors the toggle's cell green when its state differs from the starting value, with
        /// checked counting as 1 and unchecked as 0, and gray otherwise. It then shows the checked
        /// or unchecked settings tag on the button.
        /// </summary>
        private void ckbx_CheckedChanged(object sender, EventArgs e)
        {
            RegCheckBox ckbx = sender as RegCheckBox;

            if(ckbx.DefaultValue != Convert.ToInt32(ckbx.Checked))
            {
                // change color 
                this.tbl.Controls[ckbx.ControlIndex - 1].BackColor = Color.DarkSeaGreen;
           
            }
            else
            {
                // change color
                this.tbl.Controls[ckbx.ControlIndex - 1].BackColor = Color.LightGray;
            }
            if (ckbx.Checked)
            {
                // Checked shows the tag at NextTagPointer and unchecked the tag at TagPointer, the
                // two adjacent entries set when the grid was built.
                ckbx.Text = ckbx.Names[ckbx.NextTagPointer];
                ckbx.BackColor = Color.YellowGreen;
            }
            else
            {
                ckbx.Text = ckbx.Names[ckbx.TagPointer];
                ckbx.BackColor = Color.IndianRed;
            }
            
        }      

        /// <summary>
        /// Read button handler. It takes the register name from the button name, triggers a read
        /// back, then fills the matching read box in the mode checked in the parent's capture
        /// window. When the parent has no capture window, a fresh CaptureWnd's default mode is
        /// used.
        /// </summary>
        private void btn_Click(object sender, EventArgs e)
        {
            object assy = C_code._assembly_properties;

            string name = (sender as Button).Name;
            string reg_name = "";
            // "REG_1Readbtn" gives reg_name "REG_1". If the suffix is absent or sits at index 0,
            // reg_name stays empty and the lookup below uses an empty name.
            int i = name.LastIndexOf("Readbtn");
            if (i > 0)
            {
                reg_name = name.Substring(0, i);
            }
            name = reg_name.ToUpper();

            object temp = assy.GetType().InvokeMember(name, BindingFlags.DeclaredOnly | BindingFlags.Public  | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
            Analog.FixInt.Register reg = temp as Analog.FixInt.Register;

            this._isread = false;
            // Runs before the box is filled, so the text shows DataString as it stands after the
            // read back.
            reg.PerformReadBack();

            string trans = reg_name + "Readtxbx";

            foreach(TextBox txt in this.list_txtbx_read)
            {
                if (txt.Name == trans)
                {
                    // ParentForm must be a RegWin, because the display mode comes from its
                    // capture_regwin menu checks.
                    RegWin parent = (this.ParentForm as RegWin);
                    CaptureWnd tempwnd = new CaptureWnd();

                    // With no capture window open, a new CaptureWnd supplies its initial menu
                    // checks and the same formatting methods.
                    if (parent.capture_regwin == null)
                    {
                        // When no mode is checked, the box is left unchanged.
                        if (tempwnd.bINToolStripMenuItem1.Checked)
                        {
                            txt.Text = reg.DataString;
                            txt.Text = tempwnd.FormatIntoEight(txt.Text);
                        }
                        else if(tempwnd.hEXToolStripMenuItem1.Checked)
                        {
                            txt.Text = reg.DataString;
                            txt.Text = tempwnd.FormatIntoEight(txt.Text);
                            txt.Text = tempwnd.BinToHex(txt.Text);
                        }
                        else if(tempwnd.dECToolStripMenuItem1.Checked)
                        {
                           txt.Text = reg.DataString;
                           txt.Text = tempwnd.FormatIntoEight(txt.Text);
                           long decimal_value = tempwnd.BinToDecimal(txt.Text);
                           txt.Text = decimal_value.ToString();
                        }
                    }
                   
                    else if (parent.capture_regwin.bINToolStripMenuItem1.Checked)
                    {
                        txt.Text = reg.DataString;
                        txt.Text = parent.capture_regwin.FormatIntoEight(txt.Text);
                    }
                    else if (parent.capture_regwin.hEXToolStripMenuItem1.Checked)
                    {
                        txt.Text = reg.DataString;
                        txt.Text = parent.capture_regwin.FormatIntoEight(txt.Text);
                        txt.Text = parent.capture_regwin.BinToHex(txt.Text);
                    }
                    else if (parent.capture_regwin.dECToolStripMenuItem1.Checked)
                    {
                        txt.Text = reg.DataString;
                        txt.Text = parent.capture_regwin.FormatIntoEight(txt.Text);
                        long decimal_value = parent.capture_regwin.BinToDecimal(txt.Text);
                        txt.Text = decimal_value.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Write button handler. It finds the register from the button name, converts the matching
        /// write box's text according to the current display mode, assigns it to reg.DataString and
        /// clears the box. An empty box shows an input error instead.
        /// </summary>
        private void btnw_Click(object sender, EventArgs e)
        {
            object assy = C_code._assembly_properties;
            string name = (sender as Button).Name;
           
            string reg_name = "";
            int i = name.LastIndexOf("Writebtnw");
            if (i > 0)
            {
                reg_name = name.Substring(0, i);
            }
            name = reg_name.ToUpper();

            object temp = assy.GetType().InvokeMember(name, BindingFlags.DeclaredOnly | BindingFlags.Public  | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, assy, null);
            Analog.FixInt.Register reg = temp as Analog.FixInt.Register;

            string sender_name = reg_name + "Writetxbxw";

            foreach (TextBox txt in this.list_txtbx_write)
            {
                if (txt.Name == sender_name)
                {
                    if (txt.Text != "")
                    {
                        RegWin parent = (this.ParentForm as RegWin);
                        string temp_txt = "";
                        if (parent.capture_regwin != null)
                        {


                            if (parent.capture_regwin.hEXToolStripMenuItem1.Checked)
                            {
                                // Hex text is converted to a binary string sized by reg.BytesCount
                                // before it is assigned.
                                temp_txt = parent.capture_regwin.HexToBin(txt.Text, reg.BytesCount);
                                reg.DataString = temp_txt;
                            }
                            else if (parent.capture_regwin.dECToolStripMenuItem1.Checked)
                            {
                                // Convert.ToInt64 throws FormatException on text that is not a
                                // decimal number.
                                temp_txt = parent.capture_regwin.DecimalToBin(Convert.ToInt64(txt.Text), reg.BytesCount);
                                reg.DataString = temp_txt;
                            }
                            else if (parent.capture_regwin.bINToolStripMenuItem1.Checked)
                            {
                                // Binary text is passed as it is, with a "b " prefix added in
                                // front.
                                reg.DataString = ("b " + txt.Text);

                            }
                        }
                        else
                        {
                            CaptureWnd tempwin = new CaptureWnd();
                            if (tempwin.hEXToolStripMenuItem1.Checked)
                            {
                                temp_txt = tempwin.HexToBin(txt.Text, reg.BytesCount);
                                reg.DataString = temp_txt;
                            }
                            else if (tempwin.dECToolStripMenuItem1.Checked)
                            {
                                temp_txt = tempwin.DecimalToBin(Convert.ToInt64(txt.Text), reg.BytesCount);
                                reg.DataString = temp_txt;
                            }
                            else if (tempwin.bINToolStripMenuItem1.Checked)
                            {
                                reg.DataString = ("b " + txt.Text);

                            }
                        }
                        // The box is cleared only after the assignment, so if a conversion throws,
                        // the typed text stays.
                        txt.Clear();

                    }
                    else
                    {
                        MessageBox.Show("Input was not in a correct format", "Input Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  
                    }
                }
            }
        }

        private void hex_rad_CheckedChanged(object sender, EventArgs e)
        {
        
        }

        private void dec_rad_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void bin_rad_CheckedChanged(object sender, EventArgs e)
        {

        }
        
        private void hexw_rad_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears and focuses the write box of the same register when its decimal button becomes
        /// checked; unchecking does nothing.
        /// </summary>
        private void decw_rad_CheckedChanged(object sender, EventArgs e)
        {
            string name = (sender as RadioButton).Name;
            
            // TrimEnd removes trailing characters found in MyChar_rad_dec, in any order, which
            // covers the "Writedecw_rad" suffix. The rest is joined with "Writetxbxw" to match the
            // write box name.
            name = name.TrimEnd(MyChar_rad_dec) + "Writetxbxw";
            foreach (RadioButton rad in this.list_write_rad_dec)
            {
                //determine what the name of the radio button link to the box 
                if (rad.Name == (sender as RadioButton).Name)
                {
                    // if one is checked, search for the corresponding text box. 
                    if (rad.Checked)
                    {
                        foreach (TextBox txt in list_txtbx_write)
                        {
                            // if this is the required text box, clear it and throw the cursor into it
                            if (txt.Name == name)
                            {
                                txt.Text = "";
                                txt.Focus();
                            }
                        }
                    }
                }
            }
        }

        private void binw_rad_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets through only backspace and the digits of the display mode: 0-9, a-f and A-F for
        /// hex, 0-9 for decimal, and 0 and 1 for binary. Setting Handled to true drops the key.
        /// With no mode checked, temp stays empty and every key is dropped, backspace included.
        /// </summary>
        private void txtbxw_KeyPress(object sender, KeyPressEventArgs e)
        {
            // ParentForm must be a RegWin, as in the read and write handlers.
            RegWin parent = (this.ParentForm as RegWin);
            if (parent.capture_regwin != null)
            {
                string temp = "";
                if (parent.capture_regwin.hEXToolStripMenuItem1.Checked == true)
                {
                    temp = "\b0123456789abcdefABCDEF";
                }
                else if (parent.capture_regwin.dECToolStripMenuItem1.Checked == true)
                {
                    temp = "\b0123456789";
                }
                else if (parent.capture_regwin.bINToolStripMenuItem1.Checked == true)
                {
                    temp = "\b01";
                }
                e.Handled = !temp.Contains(e.KeyChar.ToString());
            }
            else
            {

                // With no capture window, a new CaptureWnd's initial menu checks decide the mode.
                CaptureWnd tempwnd = new CaptureWnd();
                string temp = "";
                if (tempwnd.hEXToolStripMenuItem1.Checked == true)
                {
                    temp = "\b0123456789abcdefABCDEF";
                }
                else if (tempwnd.dECToolStripMenuItem1.Checked == true)
                {
                    temp = "\b0123456789";
                }
                else if (tempwnd.bINToolStripMenuItem1.Checked == true)
                {
                    temp = "\b01";
                }
                e.Handled = !temp.Contains(e.KeyChar.ToString());
            }
        }

        /// <summary>
        /// Device address used by the I2C and SPI transfers.
        /// </summary>
        public int _I2C_address
        {
            get { return _I2C_Address; }
            set { _I2C_Address = value; }
        }

        /// <summary>
        /// Bus name checked by the transfer handlers. Set it before any register changes or reads
        /// back.
        /// </summary>
        public string _Communication
        {
            get { return _communication; }
            set { _communication = value; }
        }

        /// <summary>
        /// Puts one label per name from the entry's List&lt;string&gt; value in column 0 of tbl,
        /// one row each, then adds tbl straight to the form. Names.Value must be a
        /// List&lt;string&gt;, or an exception is thrown.
        /// </summary>
        private void GetRegisterNames(System.Collections.DictionaryEntry Names)
        {
            this.tbl.RowCount = (Names.Value as List<string>).Count;
            List<string> temp = (List<string>)Names.Value;
            for (int i = 0; i < (Names.Value as List<string>).Count; i++)
            {
                Label lbl = new Label();
                lbl.Text = temp[i];
                this.tbl.Controls.Add(lbl, 0, i);
            }
            this.Controls.Add(this.tbl);
        }

        private void GetControlType(System.Collections.DictionaryEntry CtrlType, Hashtable package)
        {
            List<string> _temp = (List<string>)CtrlType.Value;

            foreach (DictionaryEntry DE in package)
            {
                if (DE.Key == (object)"SettingTag")
                {
                    List<string> SettingsTag = (List<string>)DE.Value;
                }
            }

            for (int i = 0; i < (CtrlType.Value as List<string>).Count; i++)
            {
                switch (_temp[i])
                {
                    case "CheckBox"://---------------- For checkboxes---------------
                        break;
                }
            }
        }

        /// <summary>
        /// Address size passed to the I2C write and read calls.
        /// </summary>
        public int RegAddress_Size
        {
            get { return regaddress_size; }
            set { regaddress_size = value; }
        }
    }
}
