/*
 * Chooses a custom editor template for a Telerik property grid from the name of each property
 * being shown. Filename and Path share one template, while Font and Material each have their own.
 * Any other property, or an item that is not a PropertyDefinition, gets null, so this selector
 * supplies no template for it.
 */
namespace GraphicEditor.App.ViewModel
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.Windows.Controls.Data.PropertyGrid;
    using GraphicEditor.App.ViewModel.Edit;
    using GraphicEditor.App.ViewModel.Animation;
    using Sybefen.GraphicSDK;

    internal class ObjectPropertyGridDataTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The `as` cast turns any other kind of item into null, so it skips the name checks
            // instead of throwing.
            PropertyDefinition propertyDefinition = item as PropertyDefinition;
            if (propertyDefinition != null)
            {
                // The comparisons ignore case, so a property named "filename" or "PATH" also gets
                // the filename template. They go by the current culture, which can treat some
                // letters differently from an ordinal comparison.
                if (propertyDefinition.SourceProperty.Name.Equals("Filename", StringComparison.CurrentCultureIgnoreCase) ||
                    propertyDefinition.SourceProperty.Name.Equals("Path", StringComparison.CurrentCultureIgnoreCase))
                {
                    return FilenamePropertyDataTemplate;
                }
                else if (propertyDefinition.SourceProperty.Name.Equals("Font", StringComparison.CurrentCultureIgnoreCase))
                {
                    return FontPropertyDataTemplate;
                }
                else if (propertyDefinition.SourceProperty.Name.Equals("Material", StringComparison.CurrentCultureIgnoreCase))
                {
                    return MaterialPropertyDataTemplate;
                }
            }
            return null;
        }

        #region DataTemplate Properties
        /// <summary>
        /// Each template is returned as assigned, so leaving one unset gives null for its matching
        /// property names.
        /// </summary>
        public DataTemplate FilenamePropertyDataTemplate
        {
            get;
            set;
        }
        public DataTemplate FontPropertyDataTemplate
        {
            get;
            set;
        }
        public DataTemplate MaterialPropertyDataTemplate
        {
            get;
            set;
        }
        #endregion
    }
}
