/*
 * Builds small dive logs byte by byte, parses them with the real log parser and checks the plot
 * models that the dive graph code draws from them. Each test either wires the panel, view and
 * controller the way a scene does and drives them through the store and the selection, or calls
 * GraphManager directly. The assertions cover series, axes, annotations and tracker texts, and
 * some also export to SVG. Units and graph toggles are static settings, so the constructor and
 * Dispose both reset them, and the tests in this class share the Engine collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.OxyPlot.Scripts.VectrocityOxyplot.Series;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.ViewState;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using UnityEngine;
using Xunit;
using static ProjectTests.DiveLogs.LogBytes;

namespace ProjectTests.Graph
{
    /// <summary>The dive profile graph (job A7), built as the DiveGraph panel and GraphManager build it.</summary>
    [Collection("Engine")]
    public class DiveGraphTests : IDisposable
    {
        /// <summary>
        /// Fixed UTC start time given to the parser; Tag adds its seconds to this time, counted
        /// from the Unix epoch, to place an event inside the dive.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 30, 0, DateTimeKind.Utc);
        /// <summary>
        /// Values for the gas byte at offset 12 of a sample: Oc sets the bit that the graph labels
        /// "OC" and Cc leaves it clear, which gives "CC" (see the rebreather test).
        /// </summary>
        private const int Oc = 0x10, Cc = 0x00;
        /// <summary>
        /// Sample stores tank0 halved, so this stores 0x0FFE, which the graph shows as "NO COMMS"
        /// instead of a pressure.
        /// </summary>
        private const int NoComms = 0x0FFE * 2;

        /// <summary>
        /// Temp folder that serves as the persistent data path and also receives the exported SVG.
        /// </summary>
        private readonly string _root = ConsoleProcess.TempFolder();

        public DiveGraphTests()
        {
            // Points persistence at the temp folder so the store these tests fill does not touch
            // real data.
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            FrameLoop.Reset();
            // Resets the static settings at the start as well, since a test that ran earlier may
            // have changed them.
            Dispose();
        }

        /// <summary>The units and graph settings are static: each test starts and leaves them at their defaults.</summary>
        public void Dispose()
        {
            Settings.SetLengthUnits(Settings.LengthUnits.Metric);
            Settings.TankUnit = Settings.TankUnits.PSI;
            // With 0, only Depth and Deco are visible, as the panel test shows.
            Settings.GraphTechnicalDivePlotToggleState = 0;
            Settings.GraphGridStyleState = 0;
        }

        /// <summary>One PNF v10 dive sample (32 bytes) with the fields the graph reads.</summary>
        private static byte[] Sample(int depthTenths, int stopDepth = 0, int stopTimeOrNdl = 99, int tts = 1,
            int o2 = 21, int he = 0, int gas = Oc, int cns = 3, int gf99 = 40, int tank0 = 1500, int ppo2 = 50)
        {
            // Each tuple is (offset, value, byte width) inside a 32-byte record, with type 0x01 at
            // byte 0. Depth is in tenths of a metre, so 300 is 30 m. ppO2 is in hundredths, so 130
            // is 1.3. Tank pressure is written halved: 3000 is stored as 1500 and drawn as 3000
            // again. Offset 26 holds tts + 2, which the tracker prints after "@+5".
            return Rec(32, (0, 0x01, 1), (1, depthTenths, 2), (3, stopDepth, 2), (5, tts, 2), (7, ppo2, 1),
                (8, o2, 1), (9, he, 1), (10, stopTimeOrNdl, 1), (12, gas, 1), (17, 410, 2), (23, cns, 1),
                (25, gf99, 1), (26, tts + 2, 2), (28, tank0 / 2, 2));
        }

        /// <summary>A tag info event: 0x30, kind 0x26, time, tag type, compass heading.</summary>
        private static byte[] Tag(int secondsIntoDive, int tagType, uint heading)
        {
            // Info event: the 4-byte timestamp at offset 2 is Start plus the offset in seconds,
            // and the graph places the tag at that number of seconds into the dive, for example
            // 20.
            return Rec(32, (0, 0x30, 1), (1, 0x26, 1), (2, (long)Start.Subtract(DateTime.UnixEpoch).TotalSeconds + secondsIntoDive, 4),
                (6, tagType, 1), (7, heading, 4));
        }

        /// <summary>A PNF v10 log (10 s samples, metric, 1013 mbar, salt water) in the given mode, AI on.</summary>
        private static DiveLog Dive(int mode, params byte[][] samples)
        {
            // Opening records 0x10 to 0x15. 0x11 carries the 1013 mbar surface pressure, 0x13 the
            // 1025 water density, and 0x14 the mode passed in.
            var records = new List<byte[]>
            {
                Rec(32, (0, 0x10, 1), (1, 0xFF, 1), (2, 7, 2), (12, 1000, 4)),
                Rec(32, (0, 0x11, 1), (16, 1013, 2)), Rec(32, (0, 0x12, 1)), Rec(32, (0, 0x13, 1), (3, 1025, 2)),
                Rec(32, (0, 0x14, 1), (1, mode, 1), (16, 10, 1), (28, 1, 1)),
                Rec(32, (0, 0x15, 1), (23, 10000, 2))
            };
            // Samples and info events go between the opening and closing records in the order
            // given, so a Tag placed between samples adds no sample point.
            records.AddRange(samples);
            records.Add(Rec(32, (0, 0x20, 1), (4, 300, 2), (6, 60, 3), (12, 1060, 4)));
            // Range(0x21, 5) adds empty records 0x21 to 0x25 after the 0x20 closing record.
            records.AddRange(Enumerable.Range(0x21, 5).Select(type => Rec(32, (0, type, 1))));
            records.Add(Rec(128, (0, 0xFFFD, 2), (12, 10, 1)));
            // All records are joined into one buffer and parsed. Single fails unless exactly one
            // dive comes out.
            var log = DiveLogUtil.ParseRawDiveLog(records.SelectMany(r => r).ToArray(), 0x1A2B3C4D, "Model", 7, Start, "0E-0E", 0x30).Single();
            // The dive list cache gives each dive its display mode from the header's mode.
            log.DiveLogHeader.DisplayMode = log.DiveLogHeader.Mode;
            return log;
        }

        /// <summary>
        /// An OC dive to 30 m: a switch to 50% at 30 s, a 3 m stop at 40-50 s, a tag at 20 s
        /// and a tank transmitter that loses contact for one sample.
        /// </summary>
        private static DiveLog ProfileDive()
        {
            // Samples land at 0, 10, 20, 30, 40 and 50 s with depths of 0, 15, 30, 20, 10 and 3 m.
            // At 30 s the gf99 reading of 255 and the NoComms tank reading make the message
            // samples.
            return Dive(DiveLogHeader.MODE_OC_TEC,
                Sample(0), Sample(150, tank0: 3000), Sample(300, gf99: 60, tank0: 2900, cns: 5),
                Tag(20, 1, 270),
                Sample(200, o2: 50, gf99: 255, tank0: NoComms), Sample(100, stopDepth: 3, stopTimeOrNdl: 2, tts: 4, o2: 50, gf99: 90, tank0: 2600),
                Sample(30, stopDepth: 3, stopTimeOrNdl: 1, tts: 2, o2: 50, gf99: 85, tank0: 2500));
        }

        private static T Series<T>(PlotModel model, string title) where T : OxyPlot.Series.Series
        {
            // Single throws when no series, or more than one, of type T has this title.
            return model.Series.OfType<T>().Single(series => series.Title == title);
        }

        private static string[] VisibleTitles(PlotModel model)
        {
            // Keeps the model's series order, so assertions on this array also check the drawing
            // order.
            return model.Series.Where(series => series.IsVisible).Select(series => series.Title).ToArray();
        }

        [Fact]
        public void DiveGraphPanelShowsTheSelectedDivesGraphAsTheSettingsAsk()
        {
            // The store singleton, taken as its concrete adaptor type so the test can add the dive
            // directly.
            var store = (LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance;
            var log = ProfileDive();
            store.AddOrUpdate(log);
            var panel = new GameObject("DiveGraph");
            // The view, GraphManager and controller sit on one GameObject and are wired by hand
            // the way the panel prefab links them.
            var view = panel.AddComponent<DiveGraphPanelView>();
            view.GraphManager = panel.AddComponent<GraphManager>();
            var controller = panel.AddComponent<DiveGraphPanelController>();
            controller.DiveGraphView = view;
            var selection = new SelectionState();
            // Initialize connects the controller to the store and the selection. Nothing is drawn
            // until a dive is selected.
            controller.Initialize(store, selection);

            // Setting the selection redraws at once: the asserts below read the model without
            // ticking a frame.
            selection.SelectedDives = new List<long> { log.DiveID };

            var model = view.GraphManager.PlotModel;
            Assert.Equal("7", view.DiveNumberHeader.text);
            Assert.Equal(new[] { "Depth", "Deco" }, VisibleTitles(model));
            // Depth points are the raw tenths divided by 10, in sample order.
            Assert.Equal(new[] { 0.0, 15, 30, 20, 10, 3 }, Series<FormattedLineSeries>(model, "Depth").Points.Select(p => Math.Round(p.Y, 3)));
            var time = model.Axes.Single(axis => axis.Key == "TIME");
            Assert.Equal(AxisPosition.Bottom, time.Position);
            // The time axis ends at 50, the last sample's second.
            Assert.Equal(50, time.Maximum);
            // The depth axis runs to 33 m although the deepest sample is 30 m.
            Assert.Equal(33, model.Axes.Single(axis => axis.Key == "DEPTH").Maximum, 3);
            Assert.Equal(LineStyle.None, time.MajorGridlineStyle);
            // Gas changes are labelled O2/He, so the 21% start at 0 s reads "21/00" and the switch
            // to 50% at 30 s reads "50/00".
            var marks = model.Annotations.OfType<LineAnnotation>().Select(a => (a.X, a.Text)).ToArray();
            Assert.Contains((0.0, "21/00"), marks);
            Assert.Contains((30.0, "50/00"), marks);
            Assert.Contains((20.0, "Tag 1\nHeading: 270°"), marks);

            // Turning the technical plots and the grid on redraws the graph with them.
            Settings.GraphTechnicalDivePlotToggleState = 1;
            Settings.GraphGridStyleState = 1;
            // The model is read again because the setting change rebuilds the graph.
            model = view.GraphManager.PlotModel;
            // Tank 2 Pressure and Battery show up as well, although the samples only set the first
            // tank.
            Assert.Equal(new[] { "Depth", "Deco", "CNS", "GF", "ppO2", "ppHe", "ppN2", "Tank 1 Pressure", "Tank 2 Pressure", "Battery" },
                VisibleTitles(model));
            Assert.Equal(LineStyle.Solid, model.Axes.Single(axis => axis.Key == "TIME").MajorGridlineStyle);
            // Rebuilding must not duplicate the tag annotation.
            Assert.Single(model.Annotations.OfType<LineAnnotation>(), a => a.Text.StartsWith("Tag"));

            // Off again drops them.
            Settings.GraphTechnicalDivePlotToggleState = 0;
            // Only the technical plots go; the grid setting stays at 1.
            Assert.Equal(new[] { "Depth", "Deco" }, VisibleTitles(view.GraphManager.PlotModel));

            // Exported at 900×450 to the temp folder; the asserts check that the axis title and
            // the tag label end up as SVG text elements.
            var svg = SvgExporter.ExportToString(view.GraphManager.PlotModel, 900, 450, false);
            File.WriteAllText(Path.Combine(_root, "dive-graph.svg"), svg);
            Assert.Contains(">DEPTH [m]<", svg);
            Assert.Contains(">Tag 1<", svg);

            // An empty selection clears the model to null and shows the overlay that disables the
            // panel.
            selection.SelectedDives = new List<long>();
            Assert.Null(view.GraphManager.PlotModel);
            Assert.True(view.DisableOverlay.activeSelf);
        }

        private static PlotModel Graph(DiveLog log, GraphManager manager = null)
        {
            // A fresh GraphManager unless the caller passes one, so a test can draw two dives with
            // the same builders.
            manager = manager ?? new GameObject("Graph").AddComponent<GraphManager>();
            manager.DisplayDiveGraph(log, log.DiveLogRecords.ToList());
            return manager.PlotModel;
        }

        [Fact]
        public void DepthIsShownInTheUsersUnitAndFreeDivePressureAsDepth()
        {
            Settings.SetLengthUnits(Settings.LengthUnits.Imperial);
            var model = Graph(ProfileDive());
            // The 30 m deepest sample shows as 98.4 ft (30 / 0.3048 = 98.43).
            Assert.Equal(98.4, Series<FormattedLineSeries>(model, "Depth").Points.Max(p => p.Y), 2);
            Assert.Equal("ft", model.Axes.Single(axis => axis.Key == "DEPTH").Unit);

            // Free-dive samples hold the absolute pressure in millibars: 3013 at 1013 mbar in
            // 1025 kg/m3 water is 19.90 m, 65.26 ft.
            var freeDive = Dive(DiveLogHeader.MODE_FREEDIVE, Rec(32, (0, 0x02, 1), (1, 3013, 2), (8, 0x02, 1), (9, 2013, 2)));
            var depths = Series<FormattedLineSeries>(Graph(freeDive), "Depth").Points;
            // The two readings are plotted 10 s apart.
            Assert.Equal(new[] { 0.0, 10 }, depths.Select(p => p.X));
            Assert.Equal(65.26, depths[0].Y, 2);
            Assert.Equal(32.63, depths[1].Y, 2);
        }

        [Fact]
        public void DecoAreaCoversTheStopsAndTheTrackerGivesEachSamplesStopNdlAndTimeToSurface()
        {
            var model = Graph(ProfileDive());
            var deco = Series<DecoMessageAreaSeries>(model, "Deco");
            // The deco area has points only at the two samples that carry a 3 m stop, at 40 and 50
            // s.
            Assert.Equal(new[] { new DataPoint(40, 3), new DataPoint(50, 3) }, deco.Points);
            // The tracker keeps one entry for every sample, six in all, stop or not.
            Assert.Equal(6, deco.TrackerDataPoints.Count);
            // Rendering once gives the axes screen transforms, which Transform and GetNearestPoint
            // below depend on.
            SvgExporter.ExportToString(model, 900, 450, false);

            // 41 s falls nearest the 40 s sample: a 3 m stop for 2, TTS 4, and 6 after "@+5"
            // because offset 26 holds tts + 2 = 6.
            var atStop = deco.GetNearestPoint(deco.Transform(new DataPoint(41, 0)), false);
            Assert.Equal("Deco\n3<color=#BBBBBB> for </color>2\nTTS 4\n@+5 6", atStop.Text);
            // 12 s falls nearest the 10 s sample, which has no stop, so it shows the default NDL
            // of 99, TTS 1 and 1 + 2 = 3.
            var shallow = deco.GetNearestPoint(deco.Transform(new DataPoint(12, 0)), false);
            Assert.Equal("Deco\nNDL 99\nTTS 1\n@+5 3", shallow.Text);
        }

        /// <summary>GF99 and tank pressure are drawn as runs of readings broken by the samples carrying a message.</summary>
        [Fact]
        public void GfAndTankPressureBreakAtMessagesWhichAreLabelledAndTheGfScaleIgnoresThem()
        {
            Settings.GraphTechnicalDivePlotToggleState = 1;
            var manager = new GameObject("Graph").AddComponent<GraphManager>();
            // Readings of 120 and 110 push the GF99 axis up to 120.
            var steep = Dive(DiveLogHeader.MODE_OC_TEC, Sample(300, gf99: 120), Sample(0, gf99: 110));
            Assert.Equal(120, Graph(steep, manager).Axes.Single(axis => axis.Key == "GF99").Maximum);

            // The same builders draw the next dive: its scale is its own.
            var model = Graph(ProfileDive(), manager);
            // The profile dive's highest valid reading is 90; the 255 message sample does not
            // raise the axis, so it stays at 100.
            Assert.Equal(100, model.Axes.Single(axis => axis.Key == "GF99").Maximum);
            var gf = Series<AiLineSeries>(model, "GF");
            // The 30 s sample carrying the message splits the GF line into the runs 0–20 s and
            // 40–50 s.
            Assert.Equal(new[] { new[] { 0.0, 10, 20 }, new[] { 40.0, 50 } }, gf.ValidDataPointSets.Select(run => run.Select(p => p.X).ToArray()));
            Assert.Equal("N/A", gf.AiMessagePoints.Single().Message);
            var tank = Series<AiLineSeries>(model, "Tank 1 Pressure");
            // Stored halves are doubled back, and the NoComms sample splits the tank line in two.
            Assert.Equal(new[] { new[] { 1500.0, 3000, 2900 }, new[] { 2600.0, 2500 } }, tank.ValidDataPointSets.Select(run => run.Select(p => p.Y).ToArray()));
            // The pressure axis ends at 3000, the highest valid reading; the NoComms value is left
            // out.
            Assert.Equal(3000, model.Axes.Single(axis => axis.Key == "PRESSURE").Maximum);
            Assert.Equal((30.0, "NO COMMS"), (tank.AiMessagePoints.Single().X, tank.AiMessagePoints.Single().Message));

            var svg = SvgExporter.ExportToString(model, 900, 450, false);
            Assert.Contains(">N/A<", svg);
            Assert.Contains(">NO COMMS<", svg);
        }

        [Fact]
        public void LoopGasPressuresAndCircuitChangesOfARebreatherDive()
        {
            Settings.GraphTechnicalDivePlotToggleState = 1;
            // CC, CC, then OC samples at 30, 30 and 20 m, on 10% O2 and 50% He with ppO2 130,
            // which is 1.3.
            var model = Graph(Dive(DiveLogHeader.MODE_CC_BO_1,
                Sample(300, o2: 10, he: 50, gas: Cc, ppo2: 130), Sample(300, o2: 10, he: 50, gas: Cc, ppo2: 130),
                Sample(200, o2: 10, he: 50, gas: Oc, ppo2: 130)));

            // Absolute pressure at 30 m, taking 10 m as one atmosphere, plus 1013 mbar in
            // atmospheres: about 4.0.
            var ata = 3 + 1013 / 1013.25;
            Assert.Equal(1.3, Series<LineSeries>(model, "ppO2").Points[0].Y, 3);
            // The inert share (ata − 1.3) is split by He 50 and N2 40 out of 90, so ppHe takes
            // 5/9, about 1.50, and ppN2 takes 4/9, about 1.20.
            Assert.Equal((ata - 1.3) * 5 / 9, Series<LineSeries>(model, "ppHe").Points[0].Y, 3);
            Assert.Equal((ata - 1.3) * 4 / 9, Series<LineSeries>(model, "ppN2").Points[0].Y, 3);
            // The gases axis ends at the highest plotted partial pressure, here ppHe, which is
            // above ppO2 1.3.
            Assert.Equal((ata - 1.3) * 5 / 9, model.Axes.Single(axis => axis.Key == "Gases").Maximum, 3);

            var modes = Series<AiLineSeries>(model, "Circuit Mode");
            Assert.Equal(new[] { "CC", "CC", "OC" }, modes.AiMessagePoints.Select(m => m.Message));
            var svg = SvgExporter.ExportToString(model, 900, 450, false);
            // Exactly one ">CC<" label in the SVG, although two samples are CC.
            Assert.Single(svg.Split(">CC<").Skip(1));
            Assert.Contains(">OC<", svg);
        }

        [Fact]
        public void PrintableGraphLeavesOutTheSeriesTheSettingsHide()
        {
            // Two separate ProfileDive calls build equal logs, one for the header and one for the
            // records. With default settings the hidden series are not in the model at all, yet
            // the tag annotation is kept.
            var model = GraphManager.BuildPrintableDiveLogPlotModel(ProfileDive(), ProfileDive().DiveLogRecords.ToList()).PlotModel;
            Assert.Equal(new[] { "Depth", "Deco" }, model.Series.Select(series => series.Title));
            Assert.Contains(model.Annotations.OfType<LineAnnotation>(), a => a.Text.StartsWith("Tag 1"));
        }
    }
}
