/*
 * Marks gas switches with vertical green line annotations rather than a series. AddSample records
 * the time and label each time the O2/He mix differs from the last one recorded. CompleteAxes
 * turns each record into a LineAnnotation tied to a hidden, zero-span axis that AssembleAxis adds.
 * AssembleSeries does nothing and IsVisible is a plain stored flag. Init clears the recorded
 * switches, so it must run before each plot's samples.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Graph.Helpers;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace Assets.Scripts.Graph.AxesSeries
{
    public class DiveLogPlotSeriesGasMixes : IDiveLogPlotSeriesBuilder, IDiveLogPlotAxesAssembler
    {
        public struct GasMixesData
        {
            public List<Annotation> Annotations;
            public List<AnnotationGraphOverlayDO> GasSwitchTooltipGraphNodeDo;
            
            public float PreviousGasTime;
            public string PreviousGasSwitch;
            public float PreviousDeco;
            public bool DiveContainsO2SensorReadings;
        }

        /// <summary>
        /// Init copies this value into PreviousGasTime. It is static and writable, so every
        /// instance shares it.
        /// </summary>
        public static float GasThreshold = 10092f;
        
        private GasMixesData _data;

        public DiveLogPlotSeriesGasMixes()
        {
            _data.Annotations = new List<Annotation>();
            _data.GasSwitchTooltipGraphNodeDo = new List<AnnotationGraphOverlayDO>();
        }

        public void Init(DiveLogContextModel context)
        {
            // Resetting to empty means the first sample of a dive with gas switches is always
            // recorded. The built label always contains "/", so it can never equal an empty
            // string.
            _data.PreviousGasSwitch = string.Empty;
            _data.PreviousGasTime = GasThreshold;
            _data.PreviousDeco = 0f;
            _data.DiveContainsO2SensorReadings = false;

            _data.Annotations.Clear();
            _data.GasSwitchTooltipGraphNodeDo.Clear();
        }

        public void AssembleSeries(DiveLogContextModel context)
        {
            // NOP
        }

        public void AddSample(DiveLogContextModel context, DiveLogRecord record, float interval)
        {
            string currentGasMix =
                DiveLogCommonModelFactoryHelpers.CurrentGasPercentToString(record.CurrentGasO2Percent) + "/" +
                DiveLogCommonModelFactoryHelpers.CurrentGasPercentToString(record.CurrentGasHePercent);

            // Dives without gas switches get no annotations. Otherwise only changes are kept, so
            // the mixes 21/0, 21/0, 50/0 record the first and third samples.
            if (!context.DiveLog.ContainsGasSwitches() || _data.PreviousGasSwitch == currentGasMix)
                return;

            // The interval is truncated to a whole number for the annotation position, so 125.7
            // becomes 125.
            _data.GasSwitchTooltipGraphNodeDo.Add(new AnnotationGraphOverlayDO((int)interval, currentGasMix));
            _data.PreviousGasSwitch = currentGasMix;
        }

        public void CompleteAxes(DiveLogContextModel context)
        {
            foreach (var gasAnnotation in _data.GasSwitchTooltipGraphNodeDo)
            {
                // A vertical line uses only X. The YAxisKey ties it to the axis added in
                // AssembleAxis, so that axis must be on the same plot.
                context.PlotModel.Annotations.Add(new LineAnnotation
                {
                    Type = LineAnnotationType.Vertical,
                    TextOrientation = AnnotationTextOrientation.Horizontal,
                    TextHorizontalAlignment = HorizontalAlignment.Left,
                    TextPadding = 8,

                    X = gasAnnotation.targetIndex,
                    XAxisKey = SharedConstants.TimeItem,
                    YAxisKey = GasSwitchAnnotationAxis,
                    Color = OxyColors.Green,
                    Text = gasAnnotation.gasMix,
                    StrokeThickness = 2
                });
            }
        }

        public const string TagAnnotationAxis = "TagAnnotationAxis";
        public const string GasSwitchAnnotationAxis = "GasSwitchAnnotationAxis";
        public const string GasMixesAxisItem = "GasMixesAxis";

        public void AssembleAxis(DiveLogContextModel context, float maxIntervalInSeconds)
        {
            // Both axes span 0 to 0 and are hidden. They serve only as keys that annotations
            // attach to.
            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = "Gas Switch",
                Key = GasSwitchAnnotationAxis,
                Maximum = 0,
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                IsAxisVisible = false
            });

            context.PlotModel.Axes.Add(new LinearAxis
            {
                Position = AxisPosition.Right,
                Title = "Tag",
                Key = TagAnnotationAxis,
                Maximum = 0,
                Minimum = 0,
                StartPosition = 0,
                EndPosition = 1,
                IsAxisVisible = false
            });
        }

        public bool IsVisible 
        { 
            get;
            set;
        }
        
        public bool IsUsed => true;

        /// <summary>
        /// Returns a copy of the struct, but its lists are the same instances this builder fills.
        /// </summary>
        public GasMixesData Data
        {
            get { return _data; }
        }
    }
}
