using System.Windows.Forms;

namespace RegisterWindowBuilder
{
    /// <summary>
    /// The table that lays out the register grid and each of its cells.
    /// </summary>
    public class MyTableLayout : TableLayoutPanel
    {
    }
}
