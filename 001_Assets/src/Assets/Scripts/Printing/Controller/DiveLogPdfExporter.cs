/*
 * Exports a chosen set of cached dive logs into one PDF built from a template, as a Unity
 * coroutine that yields a frame per log. Results go through callbacks. onFail gets an ErrorCode
 * value and a message, and it ends the export. onProgress reports each finished log. onSuccess
 * gets the printer's report and a count report once the document has closed.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Printing.Printer.Pdf;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Assets.Scripts.Printing.Model;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.Printing.Controller {
    class DiveLogPdfExporter {

        /// <summary>
        /// Plain int codes passed to onFail; the enum below mirrors them so a caller can cast the
        /// int.
        /// </summary>
        public static class ErrorCode {
            public const int GENERIC_ERROR = 0;
            public const int SHARING_VIOLATION = 1;
            public const int TEMPLATE_NOT_FOUND = 2;
            public const int NO_DIVE_LOGS_ADDED = 3;
        }

        /// <summary>
        /// The error codes as the menu reads them.
        /// </summary>
        public enum DiveLogExporterError {
            GENERIC_ERROR = ErrorCode.GENERIC_ERROR,
            SHARING_VIOLATION = ErrorCode.SHARING_VIOLATION,
            TEMPLATE_NOT_FOUND = ErrorCode.TEMPLATE_NOT_FOUND,
            NO_DIVE_LOGS_ADDED = ErrorCode.NO_DIVE_LOGS_ADDED
        }

        public static IEnumerator ExportDiveLogs(string templateFilePath, string outputFilePath, List<long> diveIds, ILocalCache localCache, Action<int, int> onProgress, Action<PdfSharpDiveLogPdfPrinter.DiveLogPdfPrinterReport, DiveLogExporterReport> onSuccess, Action<int, string> onFail) {

            var report = new DiveLogExporterReport();
            PdfSharpDiveLogPdfPrinter pdfSharpPrinter = new PdfSharpDiveLogPdfPrinter();
            try {
                pdfSharpPrinter.Open(templateFilePath, outputFilePath);
            } catch (FileNotFoundException) {
                onFail(ErrorCode.TEMPLATE_NOT_FOUND, "Template file not found");
                yield break;
            } catch (IOException exN) when ((exN.HResult & 0xFFFF) == 32) {
                onFail(ErrorCode.SHARING_VIOLATION, exN.Message);
                yield break;
            } catch (Exception e) {
                onFail(ErrorCode.GENERIC_ERROR, e.Message);
                yield break;
            }

            var diveLogs = localCache.GetDiveLogsByIds(diveIds);
            // Sort dive logs by dive number ascending.
            diveLogs.Sort(delegate (DiveLog a, DiveLog b) {
                // Nulls sort after all real logs: a null a with a non-null b returns 1, and a
                // non-null a with a null b returns -1.
                if (a == null || b == null) {
                    return a == null ? (b == null ? 0 : 1) : -1;
                }
                var numA = Convert.ToInt32(a.DiveLogDetails.DiveNumber.Value);
                var numB = Convert.ToInt32(b.DiveLogDetails.DiveNumber.Value);

                if (numA == numB) {
                    return 0;
                }
                if (numA > numB) {
                    return 1;
                } else {
                    return -1;
                }
            });

            // The loop runs over the requested id count and indexes the sorted list by position,
            // so the index passed to the printer follows dive number order.
            report.diveLogsCount = diveIds.Count;
            for (var i = 0; i < report.diveLogsCount; i++) {
                try {
                    var diveLog = diveLogs[i];
                    if (diveLog == null) {
                        // A missing log is skipped without a progress report or a frame yield.
                        continue;
                    }
                    var diveLogRecords = localCache.GetDisplayableDiveLogRecords(diveLog.DiveID);
                    var diveLogPrintingModel = DiveLogPrintingModelFactory.BuildDiveLogPrintingModel(diveLog, diveLogRecords);
                    pdfSharpPrinter.AddDiveLogPrintingModelToDocument(diveLogPrintingModel, i);
                    report.diveLogsAdded++;

                } catch (Exception e) {
                    // Any failure while building or adding a single log aborts the whole export.
                    onFail(ErrorCode.GENERIC_ERROR, e.Message);
                    yield break;
                }

                onProgress(i, report.diveLogsCount);
                yield return new WaitForEndOfFrame();
            }

            // When every log was null, nothing was added and the document is never closed.
            if (report.diveLogsAdded == 0) {
                onFail(ErrorCode.NO_DIVE_LOGS_ADDED, "Dive logs where missing during printing (exporting) to pdf ");
                yield break;
            }

            try {

                pdfSharpPrinter.Close();

            } catch (IOException exN) {
                onFail(ErrorCode.SHARING_VIOLATION, exN.Message);
                yield break;
            } catch (Exception e) {
                onFail(ErrorCode.GENERIC_ERROR, e.Message);
                yield break;
            }

            onSuccess(pdfSharpPrinter.Report, report);
        }

        public class DiveLogExporterReport {
            public int diveLogsCount;
            public int diveLogsAdded;
        }
    }
}
