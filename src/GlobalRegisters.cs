/*
 * Builds a register group whose only register, Sound Engine Run, takes its address from a new
 * SpecMap and is made of an Engine Run flag followed by a reserved field.
 */
using Analog.FixInt;
using Analog.Data;

namespace RegisterWindowBuilder
{
    public class GlobalRegisters : RegisterGroup
    {
        Register _EngineRun_Reg;
        #region Constructors
        /// <param name="owner">the containing object</param>
        /// <param name="name">the name of the register group</param>
        public GlobalRegisters(object owner, string name)
            : base(owner, name, new IRegister[] { })
        {
            Initialize();
        }

        public GlobalRegisters()
            : base(new IRegister[] { })
        {
            Initialize();
        }
        #endregion
        /// <summary>
        /// Both constructors hand the base an empty register array and then call this, so the
        /// register is created whichever constructor is used.
        /// </summary>
        private void Initialize()
        {
            #region Fields
            SpecMap MemMap = new SpecMap();
            IntField SoundEng_reservedBit = new IntField("Sound Engine Reserved", true, 7);
            BoolField SoundEngBit = new BoolField("Engine Run", new NameInt("Run", 1), new NameInt("Standby", 0));
            // The flag starts at 1, the value named Run.
            SoundEngBit.Data = 1;
            #endregion
            _EngineRun_Reg = new Register(this, "Sound Engine Run", MemMap.SoundEngineRunReg, new BaseBitsField[] { SoundEngBit, SoundEng_reservedBit });  
        }
        public Register SoundEngineRunReg
        {
            get { return _EngineRun_Reg; }
        }

    }
}
