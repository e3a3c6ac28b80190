/*
 * View model for a new-project dialog. The constructor lists the .xpf files in a Templates folder
 * beside the executable and preselects the first one. GetSelection turns the chosen name back into
 * a full path. Property setters raise change notifications so a bound view stays current.
 */
using RMUtility.ViewModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ScorebugEditor.App.ViewModel
{
	class NewProjectWindowModel : ModelBase
	{
		private List<string> _AvailableTemplates;

		public List<string> AvailableTemplates
		{
			get { return _AvailableTemplates; }
			set 
			{ 
				_AvailableTemplates = value;
				NotifyPropertyChanged("AvailableTemplates");
			}
		}

		private string _SelectedTemplate;

		public string SelectedTemplate
		{
			get { return _SelectedTemplate; }
			set 
			{ 
				_SelectedTemplate = value;
				NotifyPropertyChanged("SelectedTemplate");
			}
		}



		public NewProjectWindowModel()
		{
			// The list is assigned through the property before it is filled, so the view gets a
			// single notification; the later Add calls raise none.
			AvailableTemplates = new List<string>();
			string templateDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Templates");
			if (Directory.Exists(templateDirectory))
			{
				foreach (string file in Directory.GetFiles(templateDirectory, "*.xpf"))
				{
					string name = Path.GetFileNameWithoutExtension(file);
					AvailableTemplates.Add(name);
				}
			}

			// This is null when the folder is missing or holds no .xpf files, and GetSelection
			// then returns null.
			SelectedTemplate = AvailableTemplates.FirstOrDefault();
			TemplateWidth = 1920;
			TemplateHeight = 1080;
		}

		public string GetSelection()
		{
			string templateDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Templates");
			if (!string.IsNullOrEmpty(SelectedTemplate))
			{
				// Only .xpf files are listed, so the path is built with that extension.
				return Path.Combine(templateDirectory, SelectedTemplate + ".xpf");
			}
			return null;
		}

		public int TemplateWidth {get; set;}
		public int TemplateHeight {get; set;}
	}
}
