/*
 * Holds one editor tool's settings as properties that bound views can track, each stored in a
 * private field and announced through the base class's change notification when set.
 */
using Sybefen.GraphicSDK;
using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel
{
    /// <summary>
    /// Bindable description of an editor tool: its name, default value, description, object type
    /// and whether it is static. Each setter raises change notification without checking whether
    /// the value actually changed.
    /// </summary>
    public class Tool : ModelBase
    {
        #region Members
        private string _Name;
        private string _DefaultValue;
        private bool _IsStatic;
        private string _Description;
        private ObjectType _Type;
        #endregion

        #region Constructors
        /// <summary>
        /// Nothing is set here, so Name, DefaultValue and Description stay null and IsStatic stays
        /// false until a caller assigns them.
        /// </summary>
        public Tool()
        {

        }
        #endregion

        #region Properties
        public string Name
        {
            get { return _Name; }
            set 
            { 
                _Name = value;
                // The property name is passed as a literal string, so renaming a property without
                // also changing its literal leaves bound views unaware of later changes.
                NotifyPropertyChanged("Name");
            }
        }

        public string DefaultValue
        {
            get { return _DefaultValue; }
            set 
            { 
                _DefaultValue = value;
                NotifyPropertyChanged("DefaultValue");
            }
        }

        public bool IsStatic
        {
            get { return _IsStatic; }
            set 
            { 
                _IsStatic = value;
                NotifyPropertyChanged("IsStatic");
            }
        }

        public string Description
        {
            get { return _Description; }
            set 
            { 
                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        public ObjectType Type
        {
            get { return _Type; }
            set 
            { 
                _Type = value;
                NotifyPropertyChanged("Type");
            }
        }
        #endregion
    }
}
