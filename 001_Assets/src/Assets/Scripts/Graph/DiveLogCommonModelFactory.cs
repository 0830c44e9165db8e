/*
 * Builds the dive graph by taking every series builder in the context's SeriesMap through fixed
 * phases: Init, AssembleSeries, AddSample for each sample record, then CompleteAxes. Raw-byte
 * event records go to the tag event processor instead of the series, and they do not advance the
 * sample clock. The time of the last sample is kept in a static field that AssembleAxes later
 * hands to each axis assembler, so AssembleAxes must run after AssembleSamples.
 */
using Assets.Scripts.Graph.AxesSeries;
using Line = OxyPlot.Series.LineSeries;

namespace Assets.Scripts.Graph {
    public class DiveLogCommonModelFactory {

        private static float _maxIntervalInSeconds = 0;

        public static DiveLogPlotModel AssembleSamples(DiveLogContextModel context) {
            var diveLogPlotModel = new DiveLogPlotModel();
            // The returned model shares the context's PlotModel, so series and tag annotations
            // added through the context appear in it.
            diveLogPlotModel.PlotModel = context.PlotModel;
            InitBuilders(context);
            AssembleSeries(context);
            ProcessSamples(context);
            CompleteAxes(context);
            return diveLogPlotModel;
        }

        private static void InitBuilders(DiveLogContextModel context) {
            foreach (var builder in context.SeriesMap) {
                builder.Value.Init(context);
            }
        }
        private static void AssembleSeries(DiveLogContextModel context) {
            foreach (var builder in context.SeriesMap) {
                builder.Value.AssembleSeries(context);
            }
        }

        private static void CompleteAxes(DiveLogContextModel context) {
            foreach (var builder in context.SeriesMap) {
                builder.Value.CompleteAxes(context);
            }
        }

        private static void ProcessSamples(DiveLogContextModel context) {
            _maxIntervalInSeconds = 0;
            DiveLogCommonFactoryProcessRawByteTagEventInfo.Reset();

            // Seconds per sample: SampleRateMs 2000 gives 2.0, so the third sample (index 2) lands
            // at 4 s.
            float sampleInterval = context.DiveLog.DiveLogHeader.SampleRateMs/1000.0f;
            var sampleIndex = 0;
            for (int i = 0; i < context.DiveLogRecords.Count; i++) {
                var record = context.DiveLogRecords[i];

                if (record.RawBytes != null) {
                    DiveLogCommonFactoryProcessRawByteTagEventInfo.RawByteProcess(context, record);
                    continue;
                }

                var interval = sampleIndex * sampleInterval;
                sampleIndex++;
                ProcessSampleSeries(ref context, record, interval);
                // Ends as the last sample's time, or stays 0 when there are no sample records.
                _maxIntervalInSeconds = interval;
            }
        }

        private static void ProcessSampleSeries(ref DiveLogContextModel context, DiveLogRecord record, float interval) {
            foreach (var series in context.SeriesMap) {
                series.Value.AddSample(context, record, interval);
            }
        }

        public static void AssembleAxes(ref DiveLogContextModel context) {
            foreach (var assembler in context.AxesAssemblers) {
                assembler.AssembleAxis(context, _maxIntervalInSeconds);
            }
        }
    }
}
