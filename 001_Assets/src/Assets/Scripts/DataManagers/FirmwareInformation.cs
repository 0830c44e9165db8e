/*
 * Plain data holder for one firmware release: hardware type, language, download and release-notes
 * URIs, version and md5 string.
 */
using System;

namespace Assets.Scripts.DataManagers
{
    public class FirmwareInformation
    {
        public string HardwareType { get; set; }
        public string Language { get; set; }
        public Uri Uri { get; set; }
        public string Version { get; set; }
        public Uri ReleaseNotesURI { get; set; }
        public string md5 { get; set; }
    }
}
