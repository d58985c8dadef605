/*
 * Defines the memory fields of the register map, each built from an address and a name when the
 * map is constructed.
 */
using Analog.FixInt;
using Analog.Data;

namespace RegisterWindowBuilder
{
#region Spec Map
    public class SpecMap : BaseSpiSpecMap
    {
        #region Fields

        public MemoryField SoundEngineRunReg;
        public MemoryField DummyReg;
        #endregion

        public SpecMap()
        {
            #region Initialize_Fields
            // GlobalRegisters reads this when building its register.
            SoundEngineRunReg = new MemoryField(0x40F6, 1, 1, "SoundEngRunRegister");
            DummyReg = new MemoryField(0x40F7, 1, 1, "DummyRegister");
            #endregion
        }
    }
#endregion
}
