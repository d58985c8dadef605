// Stand-in for the outside FixIntLib library, which cannot be had: the bit fields that make up a
// register, and their bindings to the controls that show them. Only the members that
// RegisterWindowBuilder and its generated register classes call.
using System;
using System.Reflection;
using System.Windows.Forms;
using Analog.Data;

namespace Analog.FixInt
{
    /// <summary>
    /// A run of bits with a name. It keeps only its own Length bits and raises DataChanged when
    /// they change.
    /// </summary>
    public class BaseBitsField
    {
        private int _data;

        public BaseBitsField(string name, int length)
        {
            Name = name;
            Length = length;
        }

        public string Name { get; private set; }

        public int Length { get; private set; }

        public event EventHandler DataChanged;

        public virtual int Data
        {
            get { return _data; }
            set
            {
                int bits = Length < 32 ? value & ((1 << Length) - 1) : value;
                if (bits != _data)
                {
                    _data = bits;
                    OnDataChanged();
                }
            }
        }

        protected void OnDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the field's value into the named property of the control, now and at each change.
        /// </summary>
        public void BindData(Control control, string property)
        {
            PropertyInfo info = control.GetType().GetProperty(property);
            Show(delegate { info.SetValue(control, Convert.ChangeType(Data, info.PropertyType), null); });
        }

        protected void Show(Action show)
        {
            DataChanged += delegate { show(); };
            show();
        }
    }

    /// <summary>
    /// A number field. readOnly marks reserved bits, which no control edits.
    /// </summary>
    public class IntField : BaseBitsField
    {
        public IntField(string name, bool readOnly, int length)
            : base(name, length)
        {
        }

        public void BindDataDecimal(NumericUpDown box)
        {
            box.ValueChanged += delegate { Data = (int)box.Value; };
            Show(delegate { box.Value = Data; });
        }
    }

    /// <summary>
    /// A one-bit field; the two NameInts name its states. A checked box is 1.
    /// </summary>
    public class BoolField : BaseBitsField
    {
        public BoolField(string name, NameInt first, NameInt second)
            : base(name, 1)
        {
        }

        public void BindDataBool(CheckBox box)
        {
            box.CheckedChanged += delegate { Data = box.Checked ? 1 : 0; };
            Show(delegate { box.Checked = Data != 0; });
        }
    }

    /// <summary>
    /// A field whose values are picked from a list of named values.
    /// </summary>
    public class IntListField : BaseBitsField
    {
        private readonly NameInt[] _items;

        public IntListField(string name, bool readOnly, int length, params NameInt[] items)
            : base(name, length)
        {
            _items = items;
        }

        public void BindDataName(ComboBox box)
        {
            box.Items.AddRange(_items);
            box.SelectedIndexChanged += delegate
            {
                if (box.SelectedItem != null)
                    Data = ((NameInt)box.SelectedItem).Value;
            };
            Show(delegate { box.SelectedIndex = Array.FindIndex(_items, item => item.Value == Data); });
        }
    }
}
