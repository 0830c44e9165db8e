/*
 * Base ScriptableObject for assets that copy their data into a store dictionary and build export
 * file paths from the asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DataObjectStore
{
    public class ScriptableBase : ScriptableObject
    {
        public const string WriteFilePath = "exportedresources";

        /// <summary>
        /// Both export delegates return empty strings until a subclass assigns its own.
        /// </summary>
        protected Func<string> JsonScriptableExport = () => { return ""; };
        protected Func<string> XmlScriptableExport = () => { return ""; };
        public virtual void DataStorePopulate(Dictionary<object, object> storage)
        {
            
        }

        public void ExportFileJson()
        {
            string json = JsonScriptableExport();
            var filename = name;
            // Example: an asset named Items yields Application.dataPath +
            // "/exportedresources/Items.json"; the XML export builds the same path ending in .xml.
            string file_path = Application.dataPath + $"/{WriteFilePath}/" +filename+ ".json";
            WriteFile(file_path, json);
        }

        public void ExportFileXml()
        {
            string xml = XmlScriptableExport();
            var filename = name;
            string file_path = Application.dataPath + $"/{WriteFilePath}/" + filename + ".xml";
            WriteFile(file_path, xml);
        }


        public void WriteFile(string path, string data)
        {
        }
    }
}
