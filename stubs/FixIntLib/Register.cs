// Stand-in for the outside FixIntLib library, which cannot be had: registers, their memory
// places and groups, and the package of bytes sent to a device. Only the members that
// RegisterWindowBuilder and its generated register classes call.
using System;
using System.Collections.Generic;
using System.Linq;
using Analog.BaseLib.IC;

namespace Analog.FixInt
{
    public interface IRegister
    {
    }

    public interface IRegisterGroup
    {
        void Add(IRegister register);
    }

    public class RegisterGroup : IRegisterGroup
    {
        private readonly List<IRegister> _registers = new List<IRegister>();

        public RegisterGroup(object owner, string name, params IRegister[] registers)
        {
            _registers.AddRange(registers);
        }

        public RegisterGroup(params IRegister[] registers)
            : this(null, null, registers)
        {
        }

        public void Add(IRegister register)
        {
            _registers.Add(register);
        }
    }

    public class RegisterLooseGroup : RegisterGroup
    {
        public RegisterLooseGroup(string name)
            : base(null, name)
        {
        }
    }

    public class BaseSpiSpecMap
    {
    }

    /// <summary>
    /// Where a register lives: its first address, and BytesWrite, 0 for a register that is not
    /// written.
    /// </summary>
    public class MemoryField
    {
        public MemoryField(int address, int bytesWrite, int bytesRead, string name)
            : this(address, address, bytesWrite, bytesRead, name)
        {
        }

        public MemoryField(int addressStart, int addressStop, int bytesWrite, int bytesRead, string name)
        {
            Address = (uint)addressStart;
            BytesWrite = bytesWrite;
        }

        public uint Address { get; private set; }

        public int BytesWrite { get; private set; }
    }

    /// <summary>
    /// A register made of bit fields, given low bit first. A change of any field raises the
    /// register's own DataChanged, with the register as sender; a whole new value raises it once.
    /// </summary>
    public class Register : BaseBitsField, IRegister
    {
        private readonly BaseBitsField[] _fields;
        private bool _setting;

        public Register(object owner, string name, MemoryField memField, params BaseBitsField[] fields)
            : base(name, fields.Sum(field => field.Length))
        {
            MemField = memField;
            _fields = fields;
            foreach (BaseBitsField field in fields)
            {
                field.DataChanged += delegate
                {
                    if (!_setting)
                        OnDataChanged();
                };
            }
        }

        public event EventHandler ReadBack;

        public BaseBitsField[] Fields
        {
            get { return _fields; }
        }

        public MemoryField MemField { get; private set; }

        public uint Address
        {
            get { return MemField.Address; }
        }

        public int BytesCount
        {
            get { return (Length + 7) / 8; }
        }

        public override int Data
        {
            get { return (int)Bits; }
            set { Bits = (uint)value; }
        }

        /// <summary>
        /// The register's bits as '0' and '1', most significant first. A new value may start with
        /// "b "; spaces are ignored.
        /// </summary>
        public string DataString
        {
            get { return Convert.ToString((long)Bits, 2).PadLeft(Length, '0'); }
            set
            {
                string bits = value.Trim();
                if (bits.StartsWith("b"))
                    bits = bits.Substring(1);
                Bits = Convert.ToUInt64(bits.Replace(" ", ""), 2);
            }
        }

        private ulong Bits
        {
            get
            {
                ulong bits = 0;
                for (int i = _fields.Length - 1; i >= 0; i--)
                    bits = (bits << _fields[i].Length) | (uint)_fields[i].Data;
                return bits;
            }
            set
            {
                ulong old = Bits;
                _setting = true;
                foreach (BaseBitsField field in _fields)
                {
                    field.Data = (int)value;
                    value >>= field.Length;
                }
                _setting = false;
                if (Bits != old)
                    OnDataChanged();
            }
        }

        public BaseBitsField GetField(string name)
        {
            return Array.Find(_fields, field => field.Name == name);
        }

        /// <summary>
        /// The register's address and its bytes, most significant first; for a read (write
        /// false), a buffer of that size to fill.
        /// </summary>
        public Package CreatePack(string name, bool write)
        {
            Package package = new Package();
            package.address = Address;
            package.values = new byte[BytesCount];
            ulong bits = write ? Bits : 0;
            for (int i = 0; i < BytesCount; i++)
                package.values[i] = (byte)(bits >> (8 * (BytesCount - 1 - i)));
            return package;
        }

        /// <summary>
        /// Takes the register's value from BytesCount bytes at offset, most significant first.
        /// </summary>
        public void SetBytes(byte[] bytes, int offset)
        {
            ulong bits = 0;
            for (int i = 0; i < BytesCount; i++)
                bits = (bits << 8) | bytes[offset + i];
            Bits = bits;
        }

        public void PerformReadBack()
        {
            if (ReadBack != null)
                ReadBack(this, EventArgs.Empty);
        }
    }
}

namespace Analog.BaseLib.IC
{
    /// <summary>
    /// What goes to a device: a register's address and its value bytes.
    /// </summary>
    public class Package
    {
        public uint address;
        public byte[] values;
    }
}
