using System;
using System.IO;
using PdfSharp.Fonts;

namespace Assets.Scripts.Printing.Printer.Pdf {
    /// <summary>
    /// Gives PDFsharp its fonts: every family asked for is drawn in DejaVu Sans (Debian's
    /// fonts-dejavu-core), in its regular or bold face; italics are slanted by PDFsharp.
    /// </summary>
    public class PdfFontResolver : IFontResolver {
        public const string FontFolder = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) {
            return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans", false, italic);
        }

        public byte[] GetFont(string faceName) {
            var path = Path.Combine(FontFolder, faceName + ".ttf");
            if (!File.Exists(path)) {
                throw new FileNotFoundException("The font " + faceName + " is missing: install fonts-dejavu-core.", path);
            }
            return File.ReadAllBytes(path);
        }
    }
}
