// Stand-in for Telerik UI for WPF: RadButton, RadRadioButton, RadComboBox, RadComboBoxItem and
// RadListBox, on the WPF controls of the same kind.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadRadioButton : RadioButton
    {
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    public class RadListBox : ListBox
    {
        /// <summary>
        /// Scrolls the item at the given position into view; a position outside the list does
        /// nothing.
        /// </summary>
        public void ScrollIntoView(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                ScrollIntoView(Items[index]);
            }
        }
    }
}
