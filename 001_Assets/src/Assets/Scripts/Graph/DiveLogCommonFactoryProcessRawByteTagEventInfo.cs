/*
 * Turns records that carry raw event bytes into vertical tag lines on the dive graph.
 * RawByteProcess runs the action of the first matching predicate in the dispatch map. Only records
 * whose first byte is the info event and whose second byte is the tag info event reach
 * ProcessRawByteTagInfoEvent. Each tag is kept in a static list and also added to the context's
 * plot model, so Reset must run before each graph build.
 */
using Assets.Scripts.DiveLogParser.Variable_Classes;
using Assets.Scripts.Graph.Helpers;
using OxyPlot.Annotations;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Graph
{
    public class DiveLogCommonFactoryProcessRawByteTagEventInfo
    {

        private const int INFO_EVENT = 0x30;
        private const int TAG_INFO_EVENT = 0x26;

        /// <summary>
        /// Shared by every call across all contexts, and it only grows until Reset clears it.
        /// </summary>
        private static readonly List<Annotation> _annotations = new List<Annotation>();

        private delegate bool Conditional(DiveLogRecord record);
        private delegate void ProcessAction(DiveLogContextModel context, DiveLogRecord record);

        /// <summary>
        /// Order matters: the first-byte check drops non-info records before their second byte is
        /// tested, and the always-true predicate must stay last as the catch-all.
        /// </summary>
        private static readonly Dictionary<Conditional, ProcessAction> _rawByteProcessMap = new Dictionary<Conditional, ProcessAction> {
            {(record) => record.RawBytes[0] != INFO_EVENT, EmptyProcess},
            {(record) => record.RawBytes[1] == TAG_INFO_EVENT, ProcessRawByteTagInfoEvent},
            {(record) => true, EmptyProcess }
        };

        public static void Reset()
        {
            _annotations.Clear();
        }

        public static void RawByteProcess(DiveLogContextModel context, DiveLogRecord record)
        {
            foreach (var process in _rawByteProcessMap)
            {
                if (process.Key(record))
                {
                    process.Value(context, record);
                    break;
                }
            }
        }

        private static void EmptyProcess(DiveLogContextModel context, DiveLogRecord record) { }

        public static void ProcessRawByteTagInfoEvent(DiveLogContextModel context, DiveLogRecord record)
        {
            var annotations = _annotations;

            TagInfoEvent tagevent = TagInfoEvent.ParseTagInfoEvent(record.RawBytes);

            // Offset from the dive start, where the header Timestamp is Unix seconds: a header of
            // 1000 and a tag stamped at Unix second 1090 give a 90 s TimeSpan, plotted at X = 90.
            var time = (tagevent.TimeStamp - System.DateTimeOffset
                .FromUnixTimeSeconds(context.DiveLog.DiveLogHeader.Timestamp).DateTime);

            var text = TagInfoEvent.TagTypeToFriendlyName(tagevent.TagType);

            // uint.MaxValue marks a tag without a heading, so the heading line is left off the
            // label.
            if (tagevent.CompassHeading != uint.MaxValue)
            {
                text += string.Format("\nHeading: {0}°", tagevent.CompassHeading);
            }

            annotations.Add(new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                TextOrientation = AnnotationTextOrientation.Horizontal,
                TextHorizontalAlignment = global::OxyPlot.HorizontalAlignment.Left,
                TextPadding = 8,
                X = time.TotalSeconds,
                XAxisKey = "TIME",
                YAxisKey = "TagAnnotationAxis",
                Color = DiveLogCommonModelFactoryHelpers.TagTypeToColour(tagevent.TagType),
                Text = text,
                StrokeThickness = 2
            });

            context.PlotModel.Annotations.Add(annotations.Last());
        }
    }
}
