/*
 * Reads a UDDF XML file from disk and converts it into dive logs through the uddf type's
 * ToDiveLogs extension. DTD processing is ignored and no XML resolver is set, so external entities
 * are not fetched.
 */
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Assets.Scripts.Persistence.UDDF.Extensions;
using UnityEngine;

namespace Assets.Scripts.Import {
    public class UDDFImporter : IDiveImport {
        public List<DiveLog> ImportDives(string filename) {
            XmlSerializer serializer = new XmlSerializer(typeof(uddf));
            try {
                using (FileStream file = new FileStream(filename, FileMode.Open)) {
                    XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(file, readerSettings)) {
                        uddf uddfImport = (uddf)serializer.Deserialize(reader);
                        return uddfImport.ToDiveLogs();
                    }
                }
            } catch (IOException exception) {
                Debug.LogError(exception);
                return new List<DiveLog>();
            }
        }
    }
}
