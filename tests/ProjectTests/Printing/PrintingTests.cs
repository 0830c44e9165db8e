/*
 * Fills the local cache with parsed dives, selects two of them and builds the desktop File menu
 * over that cache. Each test clicks Print to PDF, fills the template dialog and exports.
 * Environment variables stand in for the file browser and for the streaming assets folder, and
 * Export ticks frames until the result alert is on top. The produced PDFs are read back with
 * PdfSharp to check page count, size, text operators and resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Export;
using Assets.Scripts.Persistence.DAN;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.Printing.Printer.Pdf;
using Assets.Scripts.Profile;
using Assets.Scripts.UI;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using ProjectTests.Exchange;
using UnityEngine;
using Xunit;

namespace ProjectTests.Printing
{
    /// <summary>
    /// Printing the selected dives to PDF (job A11) from the desktop File menu, as a user clicks
    /// through it: the print button, the template dialog, the file panels, then the result alert.
    /// </summary>
    [Collection("Engine")]
    public class PrintingTests : IDisposable
    {
        /// <summary>
        /// From the built program's folder, three levels up and into the source tree's template
        /// folder, so the tests use the templates checked in with the sources.
        /// </summary>
        private static readonly string Templates = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(ConsoleProcess.ProgramPath("001_Assets", "x")), "..", "..", "..", "src", "Assets", "StreamingAssets", "PdfTemplates"));

        private readonly string _root = ConsoleProcess.TempFolder();
        private readonly DesktopFileMenuController _menu;
        private readonly List<DiveLog> _dives;

        public PrintingTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            // The app looks for its PdfTemplates folder under the streaming assets path, so the
            // path is set to that folder's parent.
            Environment.SetEnvironmentVariable("TORDEFEN_STREAMING_ASSETS_PATH", Path.GetDirectoryName(Templates));
            FrameLoop.Reset();

            var cache = LocalCacheToSyncableAdaptor.Instance;
            foreach (var dive in ExportTests.ParsedDives())
            {
                // Samples at 18 °C: the printed stats come from the stored dive's samples.
                dive.DiveLogRecords.ToList().ForEach(record => record.WaterTemperature = 18);
                cache.AddOrUpdate(dive);
            }
            // Sorted by ID so that _dives[1] is always the same dive, the one that gets the
            // location and notes.
            _dives = cache.GetDiveLogList().OrderBy(dive => dive.DiveID).ToList();
            var details = _dives[1].DiveLogDetails;
            details.Location.Value = "Blue Hole";
            details.Notes.Value = "Turtle at the wall";
            cache.UpdateDiveLogDetails(details);
            // The selection is set in reverse, yet the printed pages follow dive number. The
            // dialog's count of 2 shows that the menu sees this selection.
            new SelectionState().SelectedDives = _dives.Select(dive => dive.DiveID).Reverse().ToList();

            var host = new GameObject("Menu");
            _menu = host.AddComponent<DesktopFileMenuController>();
            _menu.Initialize(host.AddComponent<EventProcessor>(), cache, host.GetComponent<EventProcessor>(), new CSVExporter(),
                new UDDFExporter(), new BriviNorExporter(), new DL7Exporter(), new UserProfiles());
        }

        public void Dispose()
        {
            // Clears the pick so that a later test's file panel does not silently reuse this
            // output path.
            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", null);
            Environment.SetEnvironmentVariable("TORDEFEN_STREAMING_ASSETS_PATH", null);
        }

        /// <summary>Clicks Print to PDF and returns the template dialog it opens.</summary>
        private DesktopDialogPdfTemplateSelect OpenTemplateDialog()
        {
            _menu.PrintSelectedDiveLogsToPdfButton.onClick.Invoke();
            var dialog = Assert.IsType<DesktopDialogPdfTemplateSelect>(DialogManager.showing.Last());
            Assert.Equal("2", dialog.SelectedDiveLogsText.text);
            return dialog;
        }

        /// <summary>Picks the output in the save panel, clicks Export and runs frames until an alert shows.</summary>
        private DialogAlert Export(DesktopDialogPdfTemplateSelect dialog, string output)
        {
            // With this variable set, the file browser returns this path instead of opening a
            // panel.
            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", output);
            dialog.ExportButton.onClick.Invoke();
            // Ticks at most 20 frames and stops early once an alert is the top dialog. IsType
            // fails the test if none appeared.
            for (var frame = 0; frame < 20 && !(DialogManager.showing.LastOrDefault() is DialogAlert); frame++) FrameLoop.Tick();
            return Assert.IsType<DialogAlert>(DialogManager.showing.Last());
        }

        /// <summary>The words the page's text operators write, in order.</summary>
        private static List<string> Words(PdfPage page)
        {
            var words = new List<string>();
            // Walks nested sequences depth-first and collects the string of each Tj operator.
            // Other text operators such as TJ are not read.
            void Read(CObject item)
            {
                if (item is CSequence sequence) foreach (var inner in sequence) Read(inner);
                else if (item is COperator op && op.OpCode.Name == "Tj") words.Add(((CString)op.Operands[0]).Value);
            }
            Read(ContentReader.ReadContent(page));
            return words;
        }

        [Fact]
        public void PrintsOnePageADiveIntoAPickedAndAPresetTemplate()
        {
            // The template file the user picks: the custom-template choice, then its file panel.
            var picked = Path.Combine(_root, "MyTemplate.pdf");
            // The user's custom template is a copy of a shipped template placed in the temp
            // folder.
            File.Copy(Path.Combine(Templates, "TordefenBinder.pdf"), picked);
            var dialog = OpenTemplateDialog();
            // State 1 selects the custom-template choice, which enables its file button.
            dialog.SetState(1);
            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", picked);
            dialog.CustomTemplateSelectFileButton.onClick.Invoke();
            Assert.Equal(picked, dialog.CustomTemplateFilePath);
            var fromPicked = Path.Combine(_root, "picked.pdf");
            Assert.Equal("Document 'picked.pdf' successfully created.", Export(dialog, fromPicked).bodyText.text);

            // The A4 preset.
            dialog = OpenTemplateDialog();
            dialog.TemplateDropdown.value = 1;
            var fromPreset = Path.Combine(_root, "preset.pdf");
            Assert.Equal("Document 'preset.pdf' successfully created.", Export(dialog, fromPreset).bodyText.text);

            // Pairs each output with the template it came from, to compare page widths.
            foreach (var (output, template) in new[] { (fromPicked, picked), (fromPreset, Path.Combine(Templates, "TordefenA4.pdf")) })
            {
                using (var document = PdfReader.Open(output, PdfDocumentOpenMode.Import))
                using (var source = PdfReader.Open(template, PdfDocumentOpenMode.Import))
                {
                    // One page for each selected dive.
                    Assert.Equal(2, document.PageCount);
                    Assert.Equal(source.Pages[0].Width.Point, document.Pages[0].Width.Point, 1);
                    // Dives in dive-number order, each page with its own texts and its plot.
                    var first = string.Join(" ", Words(document.Pages[0]));
                    var second = string.Join(" ", Words(document.Pages[1]));
                    Assert.Contains("Dive number Date Time", first);
                    Assert.Contains("42 01/01/2026 09:30:00", first);
                    // The stats on the first page come from the 18 °C samples.
                    Assert.Contains("18°C 18°C 18°C", first);
                    Assert.Contains("43 01/01/2026 12:30:00 Blue Hole", second);
                    Assert.Contains("Turtle at the wall", second);
                    // The location belongs only to the second dive and must not leak onto the
                    // first page.
                    Assert.DoesNotContain("Blue", first);
                    foreach (var page in document.Pages)
                    {
                        // No annotation array is left on the page, so no form field widgets remain
                        // in the output.
                        Assert.Null(page.Elements.GetArray("/Annots"));
                        // Each page has exactly one XObject resource.
                        Assert.Single(page.Resources.Elements.GetDictionary("/XObject").Elements);
                    }
                }
            }
        }

        [Fact]
        public void LockedOutputMissingTemplateAndFieldlessTemplateGiveTheirMessages()
        {
            var locked = Path.Combine(_root, "open.pdf");
            // FileShare.None keeps the output locked for as long as this stream is open.
            using (var other = new FileStream(locked, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                var alert = Export(OpenTemplateDialog(), locked);
                Assert.Equal(DesktopFileMenuController.PDF_TITLE_SHARING_ERROR, alert.titleSection.title);
                Assert.Equal("Sorry, the file 'open.pdf' is in use.  Please try closing the file before printing.", alert.bodyText.text);
                // Dismisses the alert so that the next dialog and alert are the last ones showing.
                alert.DismissiveButtonClicked();

                // Taken after the menu's check, the lock reaches the exporter as a sharing violation.
                var e = Assert.ThrowsAny<IOException>(() => new PdfSharpDiveLogPdfPrinter().Open(Path.Combine(Templates, "TordefenA4.pdf"), locked));
                // The low 16 bits are 32, the Windows sharing-violation error code.
                Assert.Equal(32, e.HResult & 0xFFFF);
            }

            // The streaming assets folder now has no PdfTemplates folder, so the default template
            // choice cannot be found.
            Environment.SetEnvironmentVariable("TORDEFEN_STREAMING_ASSETS_PATH", _root);
            var missing = Export(OpenTemplateDialog(), Path.Combine(_root, "out.pdf"));
            Assert.Equal(DesktopFileMenuController.PDF_ERROR_TITLE, missing.titleSection.title);
            Assert.StartsWith("Sorry, the template file 'TordefenLetter.pdf' could not be found.", missing.bodyText.text);
            // Nothing is written when the template is missing.
            Assert.False(File.Exists(Path.Combine(_root, "out.pdf")));

            // A template without form fields prints its plain page per dive, and the alert says so.
            var plain = Path.Combine(_root, "plain.pdf");
            // A blank one-page PDF, which has no form fields.
            using (var document = new PdfDocument())
            {
                document.AddPage();
                document.Save(plain);
            }
            var dialog = OpenTemplateDialog();
            dialog.SetState(1);
            // Sets the path directly instead of going through the file button.
            dialog.CustomTemplateFilePath = plain;
            var result = Export(dialog, Path.Combine(_root, "out.pdf"));
            Assert.Contains("-" + DesktopFileMenuController.PDF_MESSAGE_RESULT_PROBLEM_NO_FIELDS, result.bodyText.text);
            // The plain page is still printed once for each of the two dives.
            using (var printed = PdfReader.Open(Path.Combine(_root, "out.pdf"), PdfDocumentOpenMode.Import)) Assert.Equal(2, printed.PageCount);
        }
    }
}
