/*
 * Extends the Windows Forms check box with read/write data properties that callers fill in and
 * read back; no setter checks its value, and none of them alters how the box behaves.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace RegisterWindowBuilder
{
   public class RegCheckBox : CheckBox
    {
        List<string> _names;
        int _tagpointer;
        int _nexttagpointer;
        int _defaultvalue;
        int _controlindex;
        
        #region Properties
        /// <summary>
        /// Hands back the same list instance that was assigned; it is null until set.
        /// </summary>
        public List<string> Names
        {
            get { return _names; }
            set { _names = value; }
        }
        public int TagPointer 
        {
            get { return _tagpointer; }
            set { _tagpointer = value; } 
        }

        public int NextTagPointer
        {
            get { return _nexttagpointer; }
            set { _nexttagpointer = value; }
        }

        public int DefaultValue
        {
            get { return _defaultvalue; }
            set { _defaultvalue = value; }
        }

        public int ControlIndex
        {
            get { return _controlindex; }
            set { _controlindex = value; }
        }
        #endregion
    }
}
