using System.Collections.Generic;
using Assets.Scripts.Graph;

namespace Assets.Scripts.Printing.Model {
    /// <summary>
    /// One dive as a page template takes it: text per text field name, an image name per image
    /// field name ("..._image") and the dive's printable plot.
    /// </summary>
    public class DiveLogPrintingModel {
        public long diveId;
        public readonly Dictionary<string, string> TextFieldsDictionary = new Dictionary<string, string>();
        public readonly Dictionary<string, string> ImageFieldsDictionary = new Dictionary<string, string>();
        public DiveLogPlotModel PrintableDiveLogPlotModel;
    }
}
