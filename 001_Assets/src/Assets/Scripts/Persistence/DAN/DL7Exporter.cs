/*
 * Exports one dive log in DL7 form: a DL7 object is built from the log, its ToString result
 * becomes the file text, and File.WriteAllText creates or overwrites the target path. Returns true
 * whenever no exception is thrown.
 */
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Persistence;
using UnityEngine;
using UDDF;
using Assets.Scripts.Persistence.BriviNor;
using System.Xml.Serialization;
using System.IO;
using Assets.Scripts.Persistence.UDDF;
using Assets.Scripts.Persistence.BriviNor.Extensions;
using Assets.Scripts.DiveLogStatistics;
using Assets.Scripts.DiveLogStatistics.Common;

namespace Assets.Scripts.Persistence.DAN
{
    public class DL7Exporter : Export.IDiveExport
    {
        public bool ExportDive(DiveLog diveLog, string filename)
        {
            DL7 dl7 = new DL7(diveLog);
            string dl7Text = dl7.ToString();
            System.IO.File.WriteAllText(filename, dl7Text);
            return true;
        }
    }
}
