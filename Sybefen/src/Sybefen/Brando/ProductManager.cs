/*
 * Registers Brando as a ProductSDK product: it names the product, formats and parses indexed tag
 * names, and supplies the publish control and the ProjectPublishModel that does the publishing.
 */
using Sybefen.GraphicSDK;
using Sybefen.ProductSDK;
using RMUtility.Collections;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Sybefen.Brando
{
    public class ProductManager : ProductSDK.ProductManager
    {
        public ProductManager()
            : base()
        {
        }

        public override string ProductName
        {
            get
            {
                return "Brando";
            }
        }

        public override string FormatTagName(string baseName, int? index)
        {
            // A null index formats as nothing: ("caption", 1) gives "caption1", and ("title",
            // null) gives "title".
            return string.Format("{0}{1}", baseName, index);
        }

        public override bool ParseTagName(string name, out string baseName, out int? index)
        {
            // The match is not anchored, and \d? takes at most one digit. So "caption12" gives
            // base "caption" and index 1, "title" gives index null, and "42abc" matches from
            // "abc". A name made only of digits does not match and returns false.
            Match m = Regex.Match(name, @"(\D+)(\d?)(.*)");
            if (m.Success)
            {
                baseName = m.Groups[1].Value;
                if (m.Groups.Count > 2)
                {
                    int i;
                    if (int.TryParse(m.Groups[2].Value, out i))
                    {
                        index = i;
                    }
                    else
                    {
                        index = null;
                    }
                }
                else
                {
                    index = null;
                }
                return true;
            }
            baseName = null;
            index = null;
            return false;
        }

        public override UserControl GetPublishControl()
        {
            return new PublishControl(this);
        }

        public override IPublisher CreatePublisher(DatabaseInfo info, IProject project, string filename, string format)
        {
            return new ViewModel.ProjectPublishModel(info, this, project, filename, format);
        }

        public override bool UsesTagIndex
        {
            get
            {
                return true;
            }
        }
    }
}
