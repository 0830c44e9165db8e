/*
 * Exports one dive log as a BriviNor XML file: the log is converted to a BriviNor dive object and
 * written to the given path with XmlSerializer.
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

namespace Assets.Scripts.Export
{
    public class BriviNorExporter : IDiveExport
    {
        public bool ExportDive(DiveLog diveLog, string filename)
        {
            dive dive = diveLog.ToBriviNor();
            XmlSerializer diveSerializer = new XmlSerializer(typeof(Persistence.BriviNor.dive));
            TextWriter fileWriter = new StreamWriter(filename);
            diveSerializer.Serialize(fileWriter, dive);
            fileWriter.Close();
            // Returns true whenever no exception was thrown; failures propagate to the caller.
            return true;
        }
    }
}
