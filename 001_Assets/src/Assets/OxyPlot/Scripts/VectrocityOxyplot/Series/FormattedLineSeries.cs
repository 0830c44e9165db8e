using OxyPlot.Series;

namespace Assets.OxyPlot.Scripts.VectrocityOxyplot.Series
{
    /// <summary>
    /// A line series whose tracker shows its values in NumberFormatString (e.g. "0.0").
    /// </summary>
    public class FormattedLineSeries : LineSeries
    {
        private string _numberFormatString = "0.###";

        public string NumberFormatString
        {
            get { return _numberFormatString; }
            set
            {
                _numberFormatString = value;
                TrackerFormatString = "{0}\n{1}: {2:0.###}\n{3}: {4:" + value + "}";
            }
        }
    }
}
