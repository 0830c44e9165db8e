using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Printing.Model;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Assets.Scripts.Printing.Printer.Pdf {
    /// <summary>
    /// Prints dives into a PDF template: each dive gets a copy of the template's first page with
    /// the value of each named form field drawn into the field's rectangle (text fields from the
    /// model's texts, image fields from the images folder beside the template, the "dive_plot"
    /// field from the dive's plot). The fields themselves are dropped, so the pages hold plain
    /// text. Close writes the document.
    /// </summary>
    public class PdfSharpDiveLogPdfPrinter {
        public const string PLOT_FIELD_NAME = "dive_plot";
        public const string IMAGES_FOLDER = "Images";
        private const float MAX_FONT_SIZE = 9;
        /// <summary>ERROR_SHARING_VIOLATION as an HResult, the code the exporter checks.</summary>
        private const int SHARING_VIOLATION_HRESULT = unchecked((int)0x80070020);

        public class DiveLogPdfPrinterReport {
            /// <summary>The names of the fields that were filled on any page.</summary>
            public readonly HashSet<string> printedFields = new HashSet<string>();
        }

        public DiveLogPdfPrinterReport Report { get; } = new DiveLogPdfPrinterReport();

        private PdfDocument _template;
        private PdfDocument _document;
        private string _outputFilePath;
        private string _imagesFolderPath;
        private readonly List<XPdfForm> _plots = new List<XPdfForm>();

        static PdfSharpDiveLogPdfPrinter() {
            if (GlobalFontSettings.FontResolver == null) {
                GlobalFontSettings.FontResolver = new PdfFontResolver();
            }
        }

        /// <summary>
        /// Reads the template. A missing template throws FileNotFoundException; an output file
        /// another program holds throws an IOException with the sharing-violation HResult.
        /// </summary>
        public void Open(string templateFilePath, string outputFilePath) {
            if (!File.Exists(templateFilePath)) {
                throw new FileNotFoundException("Template file not found", templateFilePath);
            }
            if (File.Exists(outputFilePath)) {
                try {
                    using (new FileStream(outputFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                } catch (IOException e) {
                    throw new IOException(e.Message, SHARING_VIOLATION_HRESULT);
                }
            }
            _template = PdfReader.Open(templateFilePath, PdfDocumentOpenMode.Import);
            _document = new PdfDocument();
            _outputFilePath = outputFilePath;
            _imagesFolderPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(templateFilePath)), IMAGES_FOLDER);
        }

        /// <summary>
        /// Adds the template's page filled with the dive, as page index (or last when fewer pages
        /// are there).
        /// </summary>
        public void AddDiveLogPrintingModelToDocument(DiveLogPrintingModel model, int index) {
            var templatePage = _template.Pages[0];
            var page = _document.InsertPage(Math.Min(index, _document.PageCount), templatePage);
            page.Elements.Remove("/Annots");

            using (var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append)) {
                foreach (var field in Fields(templatePage)) {
                    var box = new XRect(field.Value.X1 - page.MediaBox.X1, page.Height.Point - (field.Value.Y2 - page.MediaBox.Y1),
                        field.Value.Width, field.Value.Height);
                    if (Print(gfx, field.Key, box, model)) {
                        Report.printedFields.Add(field.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the document to the output file.
        /// </summary>
        public void Close() {
            try {
                _document.Save(_outputFilePath);
            } finally {
                _plots.ForEach(plot => plot.Dispose());
                _plots.Clear();
                _template.Dispose();
            }
        }

        private bool Print(XGraphics gfx, string name, XRect box, DiveLogPrintingModel model) {
            if (model.TextFieldsDictionary.TryGetValue(name, out var text)) {
                var font = new XFont("DejaVu Sans", Math.Min(MAX_FONT_SIZE, box.Height * 0.7));
                new XTextFormatter(gfx).DrawString(text ?? "", font, XBrushes.Black, box, XStringFormats.TopLeft);
                return true;
            }
            if (model.ImageFieldsDictionary.TryGetValue(name, out var imageName)) {
                var imagePath = Path.Combine(_imagesFolderPath, imageName + ".png");
                if (!File.Exists(imagePath)) {
                    return false;
                }
                using (var image = XImage.FromFile(imagePath)) {
                    gfx.DrawImage(image, Fit(box, image.PointWidth, image.PointHeight));
                }
                return true;
            }
            var plotModel = model.PrintableDiveLogPlotModel?.PlotModel;
            if (name != PLOT_FIELD_NAME || plotModel == null) {
                return false;
            }
            var plotPdf = new MemoryStream();
            // The exporter closes the stream it writes.
            new global::OxyPlot.PdfExporter { Width = box.Width, Height = box.Height }.Export(plotModel, plotPdf);
            // The plot's page stays open until the document is written, which copies it.
            var plot = XPdfForm.FromStream(new MemoryStream(plotPdf.ToArray()));
            _plots.Add(plot);
            gfx.DrawImage(plot, box);
            return true;
        }

        /// <summary>
        /// The widget annotations of the page by field name (the widget's or its parent's /T),
        /// with their rectangles; a page without fields has none.
        /// </summary>
        private static List<KeyValuePair<string, PdfRectangle>> Fields(PdfPage page) {
            var fields = new List<KeyValuePair<string, PdfRectangle>>();
            var annotations = page.Elements.GetArray("/Annots");
            if (annotations == null) {
                return fields;
            }
            for (var i = 0; i < annotations.Elements.Count; i++) {
                var widget = annotations.Elements.GetDictionary(i);
                if (widget == null || widget.Elements.GetName("/Subtype") != "/Widget") {
                    continue;
                }
                var name = widget.Elements.GetString("/T");
                if (string.IsNullOrEmpty(name)) {
                    name = widget.Elements.GetDictionary("/Parent")?.Elements.GetString("/T");
                }
                if (!string.IsNullOrEmpty(name)) {
                    fields.Add(new KeyValuePair<string, PdfRectangle>(name, widget.Elements.GetRectangle("/Rect")));
                }
            }
            return fields;
        }

        /// <summary>The largest rectangle of the image's proportions centred in the box.</summary>
        private static XRect Fit(XRect box, double width, double height) {
            var scale = Math.Min(box.Width / width, box.Height / height);
            return new XRect(box.X + (box.Width - width * scale) / 2, box.Y + (box.Height - height * scale) / 2, width * scale, height * scale);
        }
    }
}
