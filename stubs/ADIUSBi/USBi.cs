// Stand-in for the USB interface board and its library: the board is a device, so this plain
// replacement only keeps the bytes last written at each register address, gives them back on a
// read (zeros where nothing was written), and prints one line per call: bus, address, bytes in hex.
using System;
using System.Collections.Generic;

namespace Analog.ADIUSBi.ADIUSBi
{
    public enum CommsFormat
    {
        I2C,
        SPI,
        SPILittleEnd,
        SPIMotoloraMode
    }

    public static class USBi
    {
        private static readonly Dictionary<int, byte[]> Memory = new Dictionary<int, byte[]>();

        /// <summary>
        /// An I2C write: data holds the register's address bytes, then valueLength value bytes.
        /// </summary>
        public static void WriteData(ref byte[] data, int length, int valueLength, int address, CommsFormat format, int regAddressSize)
        {
            Write("I2C", data, length, valueLength, address);
        }

        public static void WriteData(ref byte[] data, int length, int valueLength, int address, CommsFormat format, bool mode)
        {
            Write(format.ToString(), data, length, valueLength, address);
        }

        public static void WriteDataSPI(ref byte[] data, int length, int valueLength, int address, CommsFormat format)
        {
            Write(format.ToString(), data, length, valueLength, address);
        }

        public static bool ReadData(ref byte[] data, int length, ref byte[] regAddress, int readLength, int address, CommsFormat format, int regAddressSize)
        {
            return Read("I2C", data, length, regAddress, address);
        }

        public static bool ReadData(ref byte[] data, int length, ref byte[] regAddress, int readLength, int address, CommsFormat format, bool mode)
        {
            return Read(format.ToString(), data, length, regAddress, address);
        }

        public static bool SPIReadData(ref byte[] data, int length, ref byte[] regAddress, int readLength, int address, CommsFormat format)
        {
            return Read(format.ToString(), data, length, regAddress, address);
        }

        private static void Write(string bus, byte[] data, int length, int valueLength, int address)
        {
            int addressLength = length - valueLength;
            byte[] values = new byte[valueLength];
            Array.Copy(data, addressLength, values, 0, valueLength);
            Memory[RegisterAddress(data, addressLength)] = values;
            Console.WriteLine("{0} write 0x{1:X2}: {2}", bus, address, BitConverter.ToString(data, 0, length).Replace('-', ' '));
        }

        private static bool Read(string bus, byte[] data, int length, byte[] regAddress, int address)
        {
            byte[] values;
            Array.Clear(data, 0, length);
            if (Memory.TryGetValue(RegisterAddress(regAddress, regAddress.Length), out values))
                Array.Copy(values, data, Math.Min(length, values.Length));
            Console.WriteLine("{0} read 0x{1:X2} at {2}: {3}", bus, address, BitConverter.ToString(regAddress).Replace('-', ' '),
                BitConverter.ToString(data, 0, length).Replace('-', ' '));
            return true;
        }

        private static int RegisterAddress(byte[] bytes, int count)
        {
            int registerAddress = 0;
            for (int i = 0; i < count; i++)
                registerAddress = (registerAddress << 8) | bytes[i];
            return registerAddress;
        }
    }
}
