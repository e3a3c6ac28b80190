/*
 * Picks a WPF data template for the object-properties view from the runtime type of the bound
 * item. It maps four edit-model types to four settable template properties, and anything else gets
 * null.
 */
namespace GraphicEditor.App.ViewModel
{
    using System.Windows;
    using System.Windows.Controls;

    public class ObjectPropertiesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item, such as when nothing is selected, gets no template rather than throwing
            // on GetType.
            if (item == null)
            {
                return null;
            }

            var type = item.GetType();

            // The checks compare exact runtime types, so a subclass of one of these models matches
            // none of them and falls through to null.
            if (type == typeof(Edit.TextObjectModel))
            {
                return TextPropertyDataTemplate;
            }
            else if (type == typeof(Edit.QuadObjectModel))
            {
                return QuadPropertyDataTemplate;
            }
            else if (type == typeof(Edit.GroupModel))
            {
                return GroupPropertyDataTemplate;
            }
            else if (type == typeof(Edit.EmbeddedObjectModel))
            {
                return EmbeddedPropertyDataTemplate;
            }
            return null;
        }
        #region Public Properties

        /// <summary>
        /// If any of these properties is left unassigned, items of the matching type also get null.
        /// </summary>
        public DataTemplate GroupPropertyDataTemplate
        {
            get;
            set;
        }

        public DataTemplate TextPropertyDataTemplate
        {
            get;
            set;
        }

        public DataTemplate QuadPropertyDataTemplate
        {
            get;
            set;
        }

        public DataTemplate EmbeddedPropertyDataTemplate
        {
            get;
            set;
        }

        #endregion
    }
}
