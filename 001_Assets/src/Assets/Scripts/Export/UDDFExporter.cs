/*
 * Exports one dive log as a UDDF XML file: ToUDDF builds the document object and XmlSerializer
 * writes it to the given path. Returns true once the writer is closed; exceptions propagate.
 */
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Persistence;
using UnityEngine;
using UDDF;
using Assets.Scripts.Persistence.UDDF;
using System.Xml.Serialization;
using System.IO;
using Assets.Scripts.Persistence.UDDF.Extensions;

namespace Assets.Scripts.Export
{
    public class UDDFExporter : IDiveExport
    {
        public bool ExportDive(DiveLog diveLog, string filename)
        {
            uddf xml = diveLog.ToUDDF();
            XmlSerializer uddfSerializer = new XmlSerializer(typeof(uddf));
            TextWriter fileWriter = new StreamWriter(filename);
            uddfSerializer.Serialize(fileWriter, xml);
            fileWriter.Close();
            return true;
        }
    }
}
