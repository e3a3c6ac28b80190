/*
 * Lets a list of tools act as a drag source through an attached IsEnabled property. Enabling it on
 * a control creates or reuses one behavior instance for that control, kept in a static dictionary,
 * and subscribes Telerik DragDropManager handlers; disabling removes them. When a drag starts, the
 * selected Tool of a ListBox or RadListBox is placed in a payload and shown by name in the drag
 * visual. During the drag the cursor is held to an arrow, and on completion the payload data is
 * read back.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace GraphicEditor.App.ViewModel
{
    public class ToolBoxDragDropBehavior
    {
        private Control _associatedObject;

        /// <summary>
        /// One behavior per control, created on first lookup by GetAttachedBehavior.
        /// </summary>
        private static Dictionary<Control, ToolBoxDragDropBehavior> instances;

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(ToolBoxDragDropBehavior),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        private static int lastAdded = 0;

        public Control AssociatedObject
        {
            get { return this._associatedObject; }
            set { this._associatedObject = value; }
        }

        static ToolBoxDragDropBehavior()
        {
            ToolBoxDragDropBehavior.instances = new Dictionary<Control, ToolBoxDragDropBehavior>();
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            // Fetches or creates the behavior for this control before wiring or unwiring its
            // events.
            ToolBoxDragDropBehavior attachedBehavior = GetAttachedBehavior(obj as Control);
            attachedBehavior.AssociatedObject = obj as Control;
            if (value)
            {
                attachedBehavior.Initialize();
            }
            else
            {
                attachedBehavior.CleanUp();

            }
            // If the value changes, WPF calls OnIsEnabledPropertyChanged, which re-enters this
            // method; the second SetValue has an equal value, so no further callback follows.
            obj.SetValue(IsEnabledProperty, value);
        }


        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {

            // Routes values set from XAML or bindings through SetIsEnabled so the event wiring
            // happens.
            ToolBoxDragDropBehavior.SetIsEnabled(dependencyObject, (bool)e.NewValue);
            
        }

        private static ToolBoxDragDropBehavior GetAttachedBehavior(Control control)
        {
            // Creates and stores the behavior on first use; later calls for the same control
            // return that instance.
            if (!ToolBoxDragDropBehavior.instances.ContainsKey(control))
            {
                ToolBoxDragDropBehavior.instances[control] = new ToolBoxDragDropBehavior();
                ToolBoxDragDropBehavior.instances[control].AssociatedObject = control;

            }
            return ToolBoxDragDropBehavior.instances[control];
        }


        protected virtual void Initialize()
        {
            // Removing first keeps handlers from being added twice when Initialize runs again, as
            // on the re-entrant path through SetIsEnabled.
            this.UnsubscribeFromDragDropEvents();
            this.SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            this.UnsubscribeFromDragDropEvents();
        }

        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDragInitializeHandler(this.AssociatedObject, this.OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(this.AssociatedObject, this.OnGiveFeedback);
            DragDropManager.AddDragDropCompletedHandler(this.AssociatedObject, this.OnDragDropCompleted);
            
        }

        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDragInitializeHandler(this.AssociatedObject, this.OnDragInitialize);
            DragDropManager.RemoveGiveFeedbackHandler(this.AssociatedObject, this.OnGiveFeedback);
            DragDropManager.RemoveDragDropCompletedHandler(this.AssociatedObject, this.OnDragDropCompleted);
           
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {

            Tool tool = null;

            // Only ListBox and RadListBox senders are read; for any other sender tool stays null
            // and no drag data is set.
            if (sender is ListBox)
            {
                tool = (sender as ListBox).SelectedItem as Tool;
            }
            else if (sender is RadListBox)
            {
                tool = (sender as RadListBox).SelectedItem as Tool;
            }

        

            if (tool!=null)
            {
               

                e.AllowedEffects = DragDropEffects.All;

                var payload = DragDropPayloadManager.GeneratePayload(null);

                // Fallback label of the Tool type name, replaced by the tool's own name.
                string Name = typeof(Tool).ToString();
            
                if (tool!=null)
                {
                    Name = tool.Name;
                }

                // Drop targets can read the label under "Text" and the Tool itself under
                // "DraggedData".
                payload.SetData("Text", Name);
                payload.SetData("DraggedData", tool);
                e.DragVisual = new DragVisual()
                {
                    Content = Name                    
                };

                // Places the drag visual at the press point relative to the element, so it keeps
                // the same offset from the cursor.
                e.DragVisualOffset = e.RelativeStartPoint;
                e.Data = payload;


            }
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            // Marking the event handled keeps the arrow cursor from being replaced by the default
            // drag cursor.
            e.Handled = true;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            // Reads back the Tool that OnDragInitialize stored under "DraggedData".
            var draggedData = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            
            if (e.Effects != DragDropEffects.None)
            {
                if (sender is ListBox)
                {
                    var source = (sender as ListBox).ItemsSource;
                }
            }
        }
    }
}
