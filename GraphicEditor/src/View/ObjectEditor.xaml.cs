/*
 * Hosts the object editor layout defined in XAML; the constructor only loads that markup through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GraphicEditor.View
{
    /// <summary>
    /// ObjectEditor.xaml 的交互逻辑
    /// </summary>
    public partial class ObjectEditor : UserControl
    {
        public ObjectEditor()
        {
            InitializeComponent();
        }

        private void RadComboBox_TextInput(object sender, TextCompositionEventArgs e)
        {
        }
    }
}
