using System.Windows.Controls;

namespace JalvabexUI
{
    /// <summary>
    /// Text box of the dialogs and the chat page; callers use only what TextBox has.
    /// </summary>
    public class WatermarkedTextBox : TextBox
    {
    }
}
