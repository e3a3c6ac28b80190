/*
 * Builds the editor page's view model from the request currently being served, including script
 * snippets and base URLs for the view to emit.
 */
using System;
using Nancy;

namespace GraphicEditor.Core.Models
{
    public class EditorModel
    {
        public EditorModel()
        {
            ViewBag = new DynamicDictionary();
            // The ViewBag holds the page title and two JavaScript snippets calling processCommand:
            // one creates a text object named Anonymous, and the other selects it by that name.
            ViewBag.Add("Title","Chameleon Designer");
            ViewBag.Add("CreateText","processCommand({ type: 'create', objectType: 'text', options: { name: 'Anonymous', text: 'New Text Object', fontSize: 96, fontName: 'Arial', color: 'white' } });");
            ViewBag.Add("Select","processCommand({ type: 'select', options: { name: 'Anonymous' } });");
            
            Name = DateTime.Now.ToString();
            // Root and ResourceFolder carry surrounding double quotes, so the view can emit them
            // directly as JavaScript string literals.
            Root = "\"" + MasterModule.Current.Context.Request.Url.SiteBase + "/\"" ;
            ResourceFolder = "\"" + MasterModule.Current.Context.Request.Url.SiteBase + "/project/\"" ;

            Context = MasterModule.Current.Context;
        }
        
        public String Name { get; set; }
        public String Root { get; set; }
        public String ResourceFolder { get; set; }
        public NancyContext Context { get; set; }
		public DynamicDictionary ViewBag {get; set; }
    }
}
