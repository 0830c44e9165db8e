/*
 * Carries the inputs used while plotting one dive: the dive log and its records, the OxyPlot
 * model, the axes assemblers, a name-keyed series builder map, and grid line, line join and
 * default thickness settings. Because this is a struct, copies share the same lists, dictionary
 * and PlotModel instance.
 */
using System.Collections.Generic;

using Assets.Scripts.Graph.AxesSeries;
using OxyPlot;

namespace Assets.Scripts.Graph
{
    public struct DiveLogContextModel
    {
        public List<IDiveLogPlotAxesAssembler> AxesAssemblers;
        public Dictionary<string, IDiveLogPlotSeriesBuilder> SeriesMap;
        public DiveLog DiveLog;
        public PlotModel PlotModel;
        public List<DiveLogRecord> DiveLogRecords;
        public DiveLogGridLineModel GridLineModel;
        public LineJoin LineJoin;
        public int DefaultLineThickness;
        public int DefaultAxisThickness;
    }
}
