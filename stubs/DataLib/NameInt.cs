// Stand-in for the outside DataLib library, which cannot be had: only the members that
// RegisterWindowBuilder and its generated register classes call.
namespace Analog.Data
{
    /// <summary>
    /// A value with the name that a register map gives it, such as "Run" for 1.
    /// </summary>
    public class NameInt
    {
        public NameInt(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public int Value { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
