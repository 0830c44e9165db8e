/*
 * Runs the desktop File menu. It imports dive logs into the local cache from database files or
 * from individual log files, exports the selected dives to several file formats, copies the
 * current user's database file, and prints selected dives to PDF from a template. Initialize must
 * be called first, because it supplies the cache, the exporters and the event processor that every
 * menu action uses. Each long task runs as a coroutine that reports through the shared
 * `_loadingDialogProgress` dialog, and `HideLoadingBar` closes that dialog when the task finishes
 * or fails. The last folder or file chosen in each browser dialog is stored in PlayerPrefs, so the
 * next dialog of that kind opens in the same place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.PygmyMonkey.FileBrowser.Scripts;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Export;
using Assets.Scripts.Import;
using Assets.Scripts.Persistence;
using Assets.Scripts.Persistence.DAN;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.Legacy;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.Profile;
using Assets.Scripts.UI;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.GUI.Desktop.HeaderMenu;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using PdfSharp.Pdf;
using PdfSharp;
using Svelto.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Scripts.Printing.Controller;
using Assets.Scripts.Printing.Printer.Pdf;
using Application = UnityEngine.Application;
using SysEnv = System.Environment;
using Assets.Scripts.Extensions;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Public methods are the menu actions, and the private methods are the steps those actions
    /// chain through native file dialogs and MaterialUI alerts. IMenuView is implemented by
    /// switching this component's own GameObject on and off.
    /// </summary>
    public class DesktopFileMenuController : MonoBehaviour, IMenuView
    {
        /// <summary>
        /// PlayerPrefs keys for remembered locations. IMPORT_LAST_SAVED_KEY is shared by both
        /// multi-file imports. EXPORT_LAST_SAVED_KEY holds a file path after a single-dive export
        /// and a folder after a multi-dive export.
        /// </summary>
        private const string IMPORT_LAST_SAVED_KEY = "ImportLastSavedPath";
        private const string IMPORT_LAST_SAVED_SWCD_KEY = "ImportLastSavedTELRELORDpath";
        private const string EXPORT_LAST_SAVED_KEY = "ExportLastSavedPath";
        private const string DB_EXPORT_LAST_SAVED_KEY = "DBExportLastSavedPath";
        private const string PDF_EXPORT_LAST_SAVED_KEY = "PDFExportLastSavedPath";
        private const string PDF_TEMPLATE_LAST_USED_FOLDER_PATH_KEY = "PDFTemplateLastUsedFolderPath";
        private const string PDF_TEMPLATE_LAST_USED_FILE_PATH_KEY = "PDFTemplateLastUsedFilePath";
        private const string PDF_PREVIOUS_SELECTION_INDEX_KEY = "PDFPreviousSelectionIndex";
        /// <summary>
        /// Once this key exists, Initialize skips the legacy-database check. It is public so other
        /// code can read or clear the same key.
        /// </summary>
        public const string FIRST_TIME_INSTALLING_KEY = "CloudDesktopFirstInstall";
        /// <summary>
        /// Folder under Application.streamingAssetsPath that holds the built-in PDF templates. It
        /// is the default starting point for the template browser.
        /// </summary>
        public const string PDF_TEMPLATES_FOLDER = "PdfTemplates";
        public const string TRANSFER_DIVES_COMPLETE_TITLE = "Dive Import Complete";
        public const string TRANSFER_DIVES_COMPLETE_DESCRIPTION = "dives were added/updated";
        public const string PLEASE_SELECT_A_DIVE = "Please select a dive before trying to export it.";
        public const string OK_STRING = "OK";
        public const string CANCEL_STRING ="CANCEL";
        public const string OPEN_STRING ="OPEN FILE";
        public const string GENERIC_ERROR_TITLE = "Error";
        public const string NO_DIVES_SELECTED = "There are no dives selected.";
        public const string PDF_TITLE_SAVE_LOCATION = "Print to...";
        public const string PDF_TITLE_SHARING_ERROR = "File Sharing Error";
        public const string PDF_TITLE_LOAD_TEMPLATE = "Load Template";
        public const string PDF_TITLE_LOADING = "Loading";
        public const string PDF_TITLE_RESULT = "Print to Pdf";
        public const string PDF_MESSAGE_SAVE_LOCATION = "Pick a location to save the document";
        public const string PDF_MESSAGE_LOADING_FILE_SELECT = "Opening documents folder...";
        public const string PDF_MESSAGE_PRINTING = "Printing Dives to Pdf";
        /// <summary>
        /// {0} is the 1-based index of the dive being printed and {1} is the total. The progress
        /// callback in PrintToPdfWithTemplate fills both.
        /// </summary>
        public const string PDF_MESSAGE_PROGRESS_BAR = "Printing {0} out of {1} Dives to Pdf";
        /// <summary>
        /// {0} in this message and the next is replaced with the output file name only, not the
        /// full path.
        /// </summary>
        public const string PDF_MESSAGE_RESULT_SUCCESS = "Document '{0}' successfully created.";
        public const string PDF_MESSAGE_RESULT_PROBLEMS = "Document '{0}' was created.  The program encountered the following issues:";
        public const string PDF_MESSAGE_RESULT_PLEASE_TRY_AGAIN = "Please try again.  If the issue persists, please try re-installing Tordefen Cloud.";
        public const string PDF_MESSAGE_RESULT_PROBLEM_NO_FIELDS = "No fields were added";
        public const string PDF_MESSAGE_RESULT_PROBLEM_MISSING_DIVELOGS = "Some divelogs are missing";
        public const string PDF_ERROR_MESSAGE_TEMPLATE_NOT_FOUND = "Sorry, the template file '{0}' could not be found.\n\nIf this error persists, please try re-installing the application.";
        public const string PDF_ERROR_MESSAGE_SHARING_VIOLATION = "Sorry, the file '{0}' is in use.  Please try closing the file before printing.";
        public const string PDF_ERROR_MESSAGE_GENERIC_ERROR = "Sorry, the dive was unable to be printed.  Please try again.\n\nIf this error persists, please try re-installing the application.";
        public const string PDF_ERROR_MESSAGE_NO_DIVE_LOGS_ADDED = "Sorry, the dive was unable to be printed.  Please try again.\n\nIf this error persists, please contact Tordefen customer support.";
        public const string PDF_ERROR_TITLE = "Unable to Print";
        public const string PDF_BUTTON_EXPORT_TO = "Print to...";
        /// <summary>
        /// Extension filters are given to FileBrowser without a leading dot.
        /// </summary>
        private static readonly string[] DatabaseExtensionsArray = new[] {"db"};
        private static readonly string[] TordefenImportExtensionsArray = new[] { "swlogzp", "swlogdata", "swlogz" };
        private static readonly string[] PdfExtensionsArray = new[] { "pdf" };
        /// <summary>
        /// Only one progress dialog is tracked at a time. Every long operation overwrites this
        /// field, and HideLoadingBar and the progress callbacks act on whichever dialog was stored
        /// last.
        /// </summary>
        private MaterialUI.DialogProgress _loadingDialogProgress;
        
        /// <summary>
        /// SelectedDives holds dive IDs. They are passed to GetDiveLog and compared against
        /// DiveLog.DiveID.
        /// </summary>
        private readonly SelectionState _selectionState = SelectionState.Instance;
        
        private EventProcessor _eventProcessor;
        private CSVExporter _csvExporter;
        private UDDFExporter _uddfExporter;
        private BriviNorExporter _xmlExporter;
        private DL7Exporter _dl7Exporter;

        /// <summary>
        /// Optional. Initialize only attaches the PDF handler when this button is assigned.
        /// </summary>
        public Button PrintSelectedDiveLogsToPdfButton;
        
        private ILocalCache _localCache;
        private UserProfiles _userProfiles;
        /// <summary>
        /// CheckForTordefenDesktopFiles starts its import coroutine on this runner instead of on
        /// this component.
        /// </summary>
        private MonoBehaviour _coroutineRunner;

        /// <summary>
        /// Stores the collaborators that every other method depends on, then runs the one-time
        /// legacy-database check.
        /// </summary>
        public void Initialize(MonoBehaviour routineRunner, ILocalCache localCache, EventProcessor eventProcessor, CSVExporter csvExporter, UDDFExporter uddfExporter, BriviNorExporter xmlExporter, DL7Exporter dl7Exporter, UserProfiles userProfiles)
        {
            // The null-conditional call leaves the PDF action unbound when no button is assigned
            // in the scene.
            PrintSelectedDiveLogsToPdfButton?.onClick.AddListener(OnExportToPdfFileMenuClicked);
            
            _coroutineRunner = routineRunner;
            _localCache = localCache;
            _eventProcessor = eventProcessor;
            _csvExporter = csvExporter;
            _uddfExporter = uddfExporter;
            _xmlExporter = xmlExporter;
            _dl7Exporter = dl7Exporter;
            _userProfiles = userProfiles;
            
            // This prevents the app from asking the user to import from legacy tordefen install everytime the cloud desktop app starts
            if (PlayerPrefs.HasKey(FIRST_TIME_INSTALLING_KEY))
            {
                return;
            }

            // When the legacy database file exists, the import prompt is queued on the event
            // processor rather than shown right away.
            if (File.Exists(AccountManager.Instance.GetLegacyTordefenDesktopDirectory() + "dive_book_1.db"))
            {
                Debug.LogWarning("IsLegacyRecordFormat");
                _eventProcessor.QueueEvent(CheckForTordefenDesktopFiles);    
            }
            // The key is set whether or not the file was found. As a result the legacy check runs
            // only on the first launch in which the key is absent.
            PlayerPrefs.SetInt(FIRST_TIME_INSTALLING_KEY, 1);
        }
        
        /// <summary>
        /// Executed when the export selected button is pressed. Exports divelogs to a pdf.
        /// </summary>
        private void OnExportToPdfFileMenuClicked()
        {
            // ensure the user has dives selected to export
            if (_selectionState.SelectedDives.Count == 0)
            {
                
                MaterialUI.DialogManager.ShowAlert(PLEASE_SELECT_A_DIVE, NO_DIVES_SELECTED, MaterialUI.MaterialIconHelper.GetIcon(MaterialUI.MaterialIconEnum.ERROR));
                return;
            }
            
            // GetInt returns 0 when no option was saved, so the template dialog starts on its
            // first option. The template path falls back to null.
            var selectedIndex = PlayerPrefs.GetInt(PDF_PREVIOUS_SELECTION_INDEX_KEY);
            var lastUsedTemplatePath = PlayerPrefs.GetString(PDF_TEMPLATE_LAST_USED_FILE_PATH_KEY, null);
            var selectedDivesCount = _selectionState.SelectedDives.Count;
            // Builds the built-in templates folder path with a trailing separator, for example
            // "<streamingAssets>/PdfTemplates/".
            var defaultTemplatesPath = Path.Combine(Application.streamingAssetsPath, $"{PDF_TEMPLATES_FOLDER}{Path.DirectorySeparatorChar}");
            var dialogPdfTemplateSelect = MaterialUI.DialogManager.CreateCustomDialog<DesktopDialogPdfTemplateSelect>("DesktopDialogPdfTemplateSelect");
            // The custom-template button browses for a file, saves its path and pushes it back
            // into the open dialog. The affirmative button saves the chosen option index and moves
            // on to picking the output file. Cancel does nothing.
            dialogPdfTemplateSelect.Initialize(selectedDivesCount, selectedIndex, lastUsedTemplatePath, defaultTemplatesPath, onCustomTemplateSelectFileButtonClicked:  () =>
            {
                SelectPdfTemplatePathFromFileBrowser(selectedTemplateFilePath =>
                {
                    PlayerPrefs.SetString(PDF_TEMPLATE_LAST_USED_FILE_PATH_KEY, selectedTemplateFilePath);
                    dialogPdfTemplateSelect.CustomTemplateFilePath = selectedTemplateFilePath;
                });
                }, onAffirmativeClicked: (selectedOptionIndex, templateFilePath) =>
            {
                PlayerPrefs.SetInt(PDF_PREVIOUS_SELECTION_INDEX_KEY, selectedOptionIndex);
                OnExportToPdfWithTemplate(templateFilePath);
            }, onCancelClicked: () =>
            {
            });
            dialogPdfTemplateSelect.Show();
        }

        /// <summary>
        /// Opens a PDF file panel that starts in the last template folder, or in the built-in
        /// templates folder. It calls onSelected only when the user picks a file.
        /// </summary>
        private void SelectPdfTemplatePathFromFileBrowser(Action<string> onSelected)
        {
            var loadLastLocationString = PlayerPrefs.GetString(PDF_TEMPLATE_LAST_USED_FOLDER_PATH_KEY, Path.Combine(Application.streamingAssetsPath, PDF_TEMPLATES_FOLDER));
            // A progress dialog covers the wait while the native panel opens. The panel's callback
            // hides it whether the user picks a file or cancels.
            _loadingDialogProgress = MaterialUI.DialogManager.ShowProgressLinear(PDF_MESSAGE_LOADING_FILE_SELECT, PDF_TITLE_LOADING, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, HideLoadingBar);
            FileBrowser.OpenFilePanel(PDF_TITLE_LOAD_TEMPLATE, loadLastLocationString, PdfExtensionsArray, OK_STRING, (canceled, templateFilePath) =>
            {
                _loadingDialogProgress?.Hide();
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Open Template] Canceled");
                    return;
                }
                
                // Only the folder is stored here. The caller stores the full file path under a
                // separate key.
                PlayerPrefs.SetString(PDF_TEMPLATE_LAST_USED_FOLDER_PATH_KEY, Path.GetDirectoryName(templateFilePath));
                onSelected.Invoke(templateFilePath);
            });
        }

        /// <summary>
        /// Picks the PDF output path, starting in the last PDF folder or in My Documents. The
        /// default name depends on how many dives are selected.
        /// </summary>
        private void SelectPdfOutputPathFromFileBrowser(Action<string> onPdfOutputPathSelected)
        {
            var lastLocationString = PlayerPrefs.GetString(PDF_EXPORT_LAST_SAVED_KEY, SysEnv.GetFolderPath(SysEnv.SpecialFolder.MyDocuments));
            string outputFileDefaultName;
            if (_selectionState.SelectedDives.Count == 1)
            {
                // With one dive the default name uses its dive number; dive number 42 gives
                // "DiveLog_42.pdf". With three dives the name becomes "3_DiveLogs_<date>.pdf".
                var diveLog = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);
                outputFileDefaultName = "DiveLog_" + diveLog.DiveLogDetails.DiveNumber.Value  + ".pdf";
            }
            else
            {
                outputFileDefaultName = $"{_selectionState.SelectedDives.Count}_DiveLogs_{DateTime.Now.ToFileSafeDate()}.pdf";
            }

            FileBrowser.SaveFilePanel(PDF_TITLE_SAVE_LOCATION, PDF_MESSAGE_SAVE_LOCATION,
                lastLocationString, outputFileDefaultName, PdfExtensionsArray, OK_STRING, (canceled, outputFilePath) =>
                {
                    if (canceled)
                    {
                        return;
                    }

                    // An existing file that cannot be opened exclusively gets an alert instead.
                    // Its affirmative button reopens this same panel with the same callback, so
                    // the user can choose another path, and Cancel abandons the print.
                    if (File.Exists(outputFilePath) && IsFileLocked(outputFilePath))
                    {
                        MaterialUI.DialogManager.ShowAlert(
                                string.Format(PDF_ERROR_MESSAGE_SHARING_VIOLATION, Path.GetFileName(outputFilePath)),
                                () => { SelectPdfOutputPathFromFileBrowser(onPdfOutputPathSelected); },
                                PDF_TITLE_SAVE_LOCATION, PDF_TITLE_SHARING_ERROR,
                                MaterialIconHelper.GetIcon(MaterialIconEnum.WARNING),
                                () => { }, CANCEL_STRING);
                        return;
                    }
                    
                    // Stores the folder, not the file, as the next starting location.
                    PlayerPrefs.SetString(PDF_EXPORT_LAST_SAVED_KEY, Path.GetDirectoryName(outputFilePath));
                    onPdfOutputPathSelected.Invoke(outputFilePath);
                });

        }

        /// <summary>
        /// Runs the steps in order: choose the output path, show a modal progress dialog, then
        /// start printing.
        /// </summary>
        private void OnExportToPdfWithTemplate(string templateFilePath)
        {
            SelectPdfOutputPathFromFileBrowser(outputFilePath =>
            {
                _loadingDialogProgress = MaterialUI.DialogManager.CreateProgressLinear();
                _loadingDialogProgress.Initialize(PDF_MESSAGE_PRINTING, PDF_TITLE_LOADING, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, HideLoadingBar);
                // Printing starts only after the dialog's show animation ends. The callback is
                // cleared before use so it starts the coroutine only once.
                _loadingDialogProgress.callbackShowAnimationOver = () =>
                {
                    _loadingDialogProgress.callbackShowAnimationOver = null;
                    StartCoroutine(PrintToPdfWithTemplate(templateFilePath, outputFilePath));
                };
                _loadingDialogProgress.ShowModal();
            });
        }

        /// <summary>
        /// Waits on the exporter, which reports progress, success and failure through the three
        /// callbacks below.
        /// </summary>
        private IEnumerator PrintToPdfWithTemplate(string templateFilePath, string outputFilePath)
        {
            // The progress callback receives a zero-based index. With ii = 0 and total = 4, the
            // bar is set to 0.25 and the text reads "Printing 1 out of 4 Dives to Pdf".
            yield return DiveLogPdfExporter.ExportDiveLogs(templateFilePath, outputFilePath, _selectionState.SelectedDives, LocalCacheToSyncableAdaptor.Instance, (ii, total) =>
            {
                // The dialog field may have been cleared, in which case progress updates are
                // skipped.
                if (_loadingDialogProgress == null)
                {
                    return;
                }
                _loadingDialogProgress.progressIndicator.SetProgress((ii + 1f) / total);
                _loadingDialogProgress.bodyText.text = string.Format(PDF_MESSAGE_PROGRESS_BAR, ii + 1, total);
            }, (printingReport, exporterReport) =>
            {
                HideLoadingBar();
                var problems = new List<string>();
                // Fewer dive logs added than counted means some selected dives did not make it
                // into the document.
                if (exporterReport.diveLogsCount > exporterReport.diveLogsAdded)
                {
                    problems.Add(PDF_MESSAGE_RESULT_PROBLEM_MISSING_DIVELOGS);
                }
                // A report with no printed fields adds the no-fields warning.
                if (printingReport.printedFields.Count == 0 && exporterReport.diveLogsCount >= 0)
                {
                    problems.Add(PDF_MESSAGE_RESULT_PROBLEM_NO_FIELDS);
                }
                
                // The document was written in both cases; any problems only change the wording and
                // the icon of the result alert.
                ShowPdfResultSuccessAlert(problems, outputFilePath);
            }, (errorCode, errorDevMessage) =>
            {
                HideLoadingBar();
                Debug.LogError(errorDevMessage);
                var errorMessage = "";
                // The integer error code is cast to the exporter's enum. Any value outside the
                // four listed cases gets the generic message.
                switch ((DiveLogPdfExporter.DiveLogExporterError)errorCode)
                {
                    case DiveLogPdfExporter.DiveLogExporterError.SHARING_VIOLATION:
                        errorMessage = string.Format(PDF_ERROR_MESSAGE_SHARING_VIOLATION, Path.GetFileName(outputFilePath));
                        break;
                    case DiveLogPdfExporter.DiveLogExporterError.TEMPLATE_NOT_FOUND:
                        errorMessage = string.Format(PDF_ERROR_MESSAGE_TEMPLATE_NOT_FOUND, Path.GetFileName(templateFilePath));
                        break;
                    case DiveLogPdfExporter.DiveLogExporterError.GENERIC_ERROR:
                        errorMessage = PDF_ERROR_MESSAGE_GENERIC_ERROR;
                        break;
                    case DiveLogPdfExporter.DiveLogExporterError.NO_DIVE_LOGS_ADDED:
                        errorMessage = PDF_ERROR_MESSAGE_NO_DIVE_LOGS_ADDED;
                        break;
                    default:
                        errorMessage = PDF_ERROR_MESSAGE_GENERIC_ERROR;
                        break;
                }
                
                ShowFailedAlert(errorMessage, PDF_ERROR_TITLE);
            });
        }
        
        /// <summary>
        /// With no problems, the success format and a check icon are used. With problems, each one
        /// is added as a "-problem" line after the problems header, followed by the try-again line,
        /// and the icon becomes a warning.
        /// </summary>
        private static void ShowPdfResultSuccessAlert(List<string> problems, string outputFilePath)
        {
            var messageFormatted = PDF_MESSAGE_RESULT_SUCCESS;
            var iconEnumToUse = MaterialIconEnum.CHECK;
            if (problems.Count > 0)
            {
                messageFormatted = PDF_MESSAGE_RESULT_PROBLEMS;
                iconEnumToUse = MaterialIconEnum.WARNING;
                foreach (var problem in problems)
                {
                    messageFormatted += $"\n-{problem}";
                }
                messageFormatted += $"\n{PDF_MESSAGE_RESULT_PLEASE_TRY_AGAIN}";
            }
            // For example, one missing-dive problem and output "a.pdf" gives "Document 'a.pdf' was
            // created.  The program encountered the following issues:\n-Some divelogs are
            // missing\nPlease try again...". OPEN FILE hands the path to Process.Start, so the
            // operating system opens it with its default handler.
            MaterialUI.DialogManager.ShowAlert(string.Format(messageFormatted, Path.GetFileName(outputFilePath)), () =>
            {
                System.Diagnostics.Process.Start(outputFilePath);
            }, OPEN_STRING, PDF_TITLE_RESULT, 
                    MaterialIconHelper.GetIcon(iconEnumToUse), () => { }, CANCEL_STRING);
        }
        
        /// <summary>
        /// Opening the file for read and write with FileShare.None fails with an IOException while
        /// another process holds it open. Other exception types are not caught here and reach the
        /// caller. The finally block closes the probe stream when the open succeeds.
        /// </summary>
        private static bool IsFileLocked(string path)
        {
            FileStream stream = null;
     
            try
            {
                stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null) stream.Close();
            }
            return false;
        }

        /// <summary>
        /// Replaces the shared progress dialog, so a later HideLoadingBar call closes this one.
        /// </summary>
        private void ShowLoadingDialog(string title, string textBody, ImageData icon, Action OnCloseDialog)
        {
            _loadingDialogProgress = MaterialUI.DialogManager.ShowProgressLinear(textBody , title,  icon, true, OnCloseDialog);
        }

        /// <summary>
        /// Executed when the import button is pressed. Imports divelogs from a tordefen database
        /// </summary>
	    public void BrowseForTordefenDatabase()
        {
            // Starts in the last imported database path or in the legacy desktop directory. The
            // value saved below is the file path itself.
            var loadLastLocationString = PlayerPrefs.GetString(IMPORT_LAST_SAVED_SWCD_KEY, AccountManager.Instance.GetLegacyTordefenDesktopDirectory());
            FileBrowser.OpenFilePanel("Open Database", loadLastLocationString, DatabaseExtensionsArray, null, (canceled, filePath) => {
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Open File] Canceled");
                    HideLoadingBar();
                    return;
                }

                SerialTaskCollection importDatabaseTask;
                // The discriminator picks the import routine from the file's format. A file of
                // neither kind ends with an error alert and no saved path.
                if (TordefenDatabaseDescriminator.IsTordefenDesktopDatabase(filePath))
                {
                    importDatabaseTask = new SerialTaskCollection { ImportTordefenDesktopDbEnumerator(filePath) };
                }
                else if (TordefenDatabaseDescriminator.IsTordefenCloudDatabase(filePath))
                {
                    importDatabaseTask = new SerialTaskCollection { SyncTordefenCloudDesktopDbEnumerator(filePath) };
                }
                else
                {
                    ShowFailedAlert("Error importing this file: \n\n" + filePath + "\n\nThe file may be corrupt.", GENERIC_ERROR_TITLE);
                    return;
                }
                
                // The path is remembered only for databases that were recognized.
                PlayerPrefs.SetString(IMPORT_LAST_SAVED_SWCD_KEY, filePath);
                // The import coroutine starts only after the user accepts the overwrite warning.
                // Cancel drops the prepared task without running it.
                MaterialUI.DialogManager.ShowAlert("Imported dives will overwrite the identical dives on your local database. This may result in a loss of dive details, do you wish to continue?",
                    () =>
                    {
                        StartCoroutine(importDatabaseTask.GetEnumerator());
                    }, 
                    "Ok", "Data Overwrite", 
                    MaterialIconHelper.GetIcon(MaterialIconEnum.WARNING), 
                    () => { }, 
                    "Cancel");
            });
        }

        /// <summary>
        /// Does nothing when no dialog exists or the dialog is inactive. Otherwise it resets the
        /// indicator to zero in indeterminate mode and then hides it. It is also passed as the
        /// close callback of the progress dialogs.
        /// </summary>
        public void HideLoadingBar()
        {
            if (_loadingDialogProgress == null || !_loadingDialogProgress.isActiveAndEnabled)
            {
                return;
            }
            _loadingDialogProgress.progressIndicator.SetProgress(0);
            _loadingDialogProgress.progressIndicator.StartIndeterminate();
            _loadingDialogProgress.Hide();
        }
     
        /// <summary>
        /// Executed when the import button is pressed and a tordefen database was found. 
        /// Imports divelogs from a tordefen database
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private IEnumerator ImportTordefenDesktopDbEnumerator(string filePath)
        {
            _loadingDialogProgress = MaterialUI.DialogManager.ShowProgressLinear("Loading Tordefen Desktop Dives", PDF_TITLE_LOADING,  MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, HideLoadingBar);
            
            // All dives are read from the file into a list before any are written, so the count is
            // known for the progress text.
            var tordefenDesktopDataService = new TordefenDesktopDataService(filePath);
            var tordefenDesktopDives = tordefenDesktopDataService.GetSWDDiveLogs().ToList();
            // Each dive is added or updated, then the body text and the bar advance; after the
            // third of ten dives the bar reads 0.3. Waiting for the end of the frame lets the
            // dialog redraw between dives.
            for (var ii = 0; ii < tordefenDesktopDives.Count; ii++)
            {
                var diveLog = tordefenDesktopDives[ii];
                _localCache.AddOrUpdate(diveLog);
                
                _loadingDialogProgress.bodyText.text = $"Loading Tordefen Desktop Dive {ii + 1} of {tordefenDesktopDives.Count}";
                _loadingDialogProgress.progressIndicator.SetProgress((ii + 1f) / tordefenDesktopDives.Count);
                yield return new WaitForEndOfFrame();
            }
            // The cache reloads the current user's dives once, after all writes.
            _localCache.ReloadDivesForCurrentUser();
            HideLoadingBar();
            
            // The count reported covers every dive read from the file, whether it was added or
            // updated.
            MaterialUI.DialogManager.ShowAlert(tordefenDesktopDives.Count() + " " + TRANSFER_DIVES_COMPLETE_DESCRIPTION, () => {},
                OK_STRING, TRANSFER_DIVES_COMPLETE_TITLE, MaterialIconHelper.GetIcon(MaterialIconEnum.DONE));
        }

        /// <summary>
        /// Merges a cloud-format database into the local cache through the sync layer, using the
        /// file as one syncable and the local cache adaptor as the other.
        /// </summary>
        private IEnumerator SyncTordefenCloudDesktopDbEnumerator(string filePath)
        {
            _loadingDialogProgress = MaterialUI.DialogManager.ShowProgressLinear("Loading Tordefen Cloud Dives", PDF_TITLE_LOADING, MaterialIconHelper.GetIcon(MaterialIconEnum.HOURGLASS_EMPTY), false, HideLoadingBar);
            
            if (string.IsNullOrEmpty(filePath))
            {
                yield return null;
            }

            var db = new DataService(filePath);
            var dbSyncable = new TordefenCloudDataServiceSyncable(db);

            var localsyncable = LocalCacheToSyncableAdaptor.SyncableInstance.GetSyncable();

            // Progress events with a denominator near zero are ignored, so no division by zero
            // reaches the bar. An event of 5/20 sets it to 0.25.
            localsyncable.Progress += (sender, progressevent) =>
            {
                if (!(System.Math.Abs(progressevent.denominator) > 0.01)) return;
                _loadingDialogProgress.progressIndicator.SetProgress(progressevent.numerator / progressevent.denominator);
            };

            // The sync is queued on the event processor. This coroutine yields once and finishes
            // without waiting, so the outcome is reported only through the two callbacks.
            _eventProcessor.QueueEvent(() =>
                {
                    localsyncable.Sync(dbSyncable,
                        (changedKeys, deletedKeys) =>
                        {
                            // On success, the cache reloads the user's dives, the bar hides, and
                            // the alert reports how many keys changed.
                            _localCache.ReloadDivesForCurrentUser();
                            HideLoadingBar();

                            MaterialUI.DialogManager.ShowAlert(changedKeys.Count() + " " + TRANSFER_DIVES_COMPLETE_DESCRIPTION,
                                () => {}, OK_STRING, TRANSFER_DIVES_COMPLETE_TITLE, MaterialIconHelper.GetIcon(MaterialIconEnum.DONE));
                        },
                        (syncFailureReason) => 
                        {
                            // On failure, the developer message is logged, and ShowFailedAlert
                            // hides the bar before showing the user-facing error.
                            UnityEngine.Debug.LogError("Somehow syncing the db failed. Huh. : " + syncFailureReason.DeveloperMessage);
                            ShowFailedAlert("Error importing this file: \n\n" + filePath + "\n\nThe file may be corrupt.", GENERIC_ERROR_TITLE);
                        });
                  
                }
            );

            yield return null;
        }
        
        /// <summary>
        /// Lets the user pick several files with the three log extensions. The parser for each file
        /// is chosen from its file name.
        /// </summary>
        public void BrowseForSwlogzpFiles()
        {
            var loadLastLocationString = PlayerPrefs.GetString(IMPORT_LAST_SAVED_KEY, AccountManager.Instance.GetLegacyTordefenDesktopSwlogdataDirectory());
            FileBrowser.OpenMultipleFilesPanel("Open file Title", loadLastLocationString, TordefenImportExtensionsArray, null, (canceled, filePaths) => {
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Open File] Canceled");
                    HideLoadingBar();
                    return;
                }

                // The first selected file path, not its folder, becomes the next starting
                // location.
                PlayerPrefs.SetString(IMPORT_LAST_SAVED_KEY, filePaths[0]);
                var tc = new SerialTaskCollection { ImportMultipleFilesEnumerator(filePaths, DiveLogUtil.ParseDiveLogFileBasedOnFilename) };
                StartCoroutine(tc.GetEnumerator());
            });
        }

        /// <summary>
        /// Same flow as BrowseForSwlogzpFiles, with a new UDDFImporter as the parser. Both share
        /// IMPORT_LAST_SAVED_KEY, so each opens where the other last left off.
        /// </summary>
        public void BrowseForUDDFFiles()
        {
            var loadLastSavedLocationString = PlayerPrefs.GetString(IMPORT_LAST_SAVED_KEY, AccountManager.Instance.GetLegacyTordefenDesktopSwlogdataDirectory());
            FileBrowser.OpenMultipleFilesPanel("Open file Title", loadLastSavedLocationString, new []{"UDDF"}, null, (canceled, filePaths) => {
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Open File] Canceled");
                    HideLoadingBar();
                    return;
                }

                PlayerPrefs.SetString(IMPORT_LAST_SAVED_KEY, filePaths[0]);
                var tc = new SerialTaskCollection { ImportMultipleFilesEnumerator(filePaths, new UDDFImporter().ImportDives) };
                StartCoroutine(tc.GetEnumerator());
            });
        }

        /// <summary>
        /// Parses each file with the given function and writes every resulting dive into the cache,
        /// one dive per frame.
        /// </summary>
        private IEnumerator ImportMultipleFilesEnumerator(string[] filePaths, Func<string, List<DiveLog>> diveLogParserFunction)
        {
            _loadingDialogProgress = MaterialUI.DialogManager.ShowProgressLinear("Importing Dives ", "", MaterialIconHelper.GetIcon(MaterialIconEnum.IMPORT_EXPORT), true, HideLoadingBar);

            var processedDives = 0;
            // The total starts at one dive per file and grows when a file holds more. For 3 files
            // where the second yields 4 dives, it becomes 3 + 3 = 6.
            var totalDives = filePaths.Length;

            // The existing list is read once, before the loop. Dives written during this import
            // are not in it.
            var divelogList = _localCache.GetDiveLogList();
            
            foreach (var filePath in filePaths)
            {
                var divelogs = new List<DiveLog>();
                try
                {
                    UnityEngine.Debug.Log("[Open File] filePaths: " + filePath);
                    divelogs = diveLogParserFunction(filePath);
                }
                catch (Exception e)
                {
                    // A file that throws is logged and reported with its own alert, and the loop
                    // moves on to the next file. Its slot stays in the total, so the final alert
                    // can read "2 dives of 3".
                    UnityEngine.Debug.LogError(e);
                    ShowFailedAlert("Error importing this file: \n\n" + filePath + "\n\nThe file may be corrupt.", GENERIC_ERROR_TITLE);
                    continue;
                }
                // A null result is reported the same way and also leaves its slot in the total.
                if (divelogs == null)
                {
                    ShowFailedAlert("Failed to parse the dive(s)", GENERIC_ERROR_TITLE);    
                    continue;
                }
                
                // Allocate for this file
                if (divelogs.Count > 1) totalDives += (divelogs.Count - 1);
                
                _loadingDialogProgress.SetBodyText("Importing " + filePath);
                foreach (var log in divelogs)
                {
                    if (divelogs.Count != 0)
                    {
                        // The bar shows the dives finished before this one, divided by the current
                        // total.
                        _loadingDialogProgress.progressIndicator.SetProgress((float)processedDives / totalDives);
                    }
                    // A dive whose ID is not in the snapshot is stored as parsed. For a known ID,
                    // the stored DiveLogDetails replace the parsed ones before the write, so those
                    // details survive the import.
                    if (divelogList.All(x => x.DiveID != log.DiveID))
                    {
                        _localCache.AddOrUpdate(log);
                    }
                    else
                    {
                        var dld = divelogList.First(x => x.DiveID == log.DiveID).DiveLogDetails;
                        log.DiveLogDetails = dld;
                        _localCache.AddOrUpdate(log);
                    }
                    processedDives++;
                    // Yields once per dive so the dialog can redraw.
                    yield return null;
                }
            }

            HideLoadingBar();
            // processedDives counts only dives that were written, while totalDives still includes
            // slots from files that failed or returned no dives.
            ShowImportCompleteAlert(processedDives, totalDives, filePaths.Length);
        }

        public void OpenFileLocation()
        {
            NativeSystemFolderOpener.OpenSystemFolder(AccountManager.Instance.GetCurrentDataPath());
        }

        /// <summary>
        /// The message depends on whether the legacy database file exists. Ok starts its import on
        /// the runner passed to Initialize.
        /// </summary>
        public void CheckForTordefenDesktopFiles()
        {
            var previousLocalDiveDatabasePath = AccountManager.Instance.GetLegacyTordefenDesktopDirectory() + "dive_book_1.db";
            
            MaterialUI.DialogManager.ShowAlert(File.Exists(previousLocalDiveDatabasePath) ? "Detected Tordefen Desktop Dives, import these detected dives?" : "Did not detect Tordefen Desktop dives.", () =>
            {
                var tc = new SerialTaskCollection { ImportTordefenDesktopDbEnumerator(previousLocalDiveDatabasePath) };
                    _coroutineRunner.StartCoroutine(tc.GetEnumerator());
            }, "Ok", "Tordefen Desktop Database Detection", MaterialIconHelper.GetIcon(MaterialIconEnum.DELETE), () => { }, "Cancel");
        }

        /// <summary>
        /// Returns the first selected dive from the cache. It returns null when nothing is
        /// selected, and logs an error before returning null when the ID is not cached.
        /// </summary>
        private DiveLog GetCurrentDiveLog()
        {
            if (_selectionState.SelectedDives.Count == 0)
            {
                return null;
            }

            var diveLog = _localCache.GetDiveLog(_selectionState.SelectedDives[0]);
            if (diveLog == null)
            {
                UnityEngine.Debug.LogError($"Dive Log [{_selectionState.SelectedDives[0]}] not found in local cache!.");
            }
            return diveLog;
        }

        /// <summary>
        /// Each of the four format actions pairs a file extension with the exporter supplied to
        /// Initialize and passes both to ExportAsFile.
        /// </summary>
        public void ExportAsUDDF()
        {
            ExportAsFile("uddf", _uddfExporter);
        }

        public void ExportAsDL7()
        {
            ExportAsFile("zxu", _dl7Exporter);
        }
        
        public void ExportAsCSV()
        {
            ExportAsFile("csv", _csvExporter);
        }

        public void ExportAsXML()
        {
            ExportAsFile("xml", _xmlExporter);
        }
        
        
        /// <summary>
        /// Perform functionality for exporting based on an extension.
        /// </summary>
        private void ExportAsFile(string fileExtension, IDiveExport exporter)
        {
            // Perform a check to ensure that a dive is selected
            if (_selectionState.SelectedDives.Count == 0)
            {
                DialogManager.ShowAlert(PLEASE_SELECT_A_DIVE, NO_DIVES_SELECTED, MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
                return;
            }
            
            // if there are more than one selected dives, we export all of them
            if (_selectionState.SelectedDives.Count > 1)
            {
                // The whole cached list is filtered by the selected IDs. The result follows cache
                // order, and selected IDs missing from the cache are left out.
                List<DiveLog> selectedDives = _localCache.GetDiveLogList().Where(log => _selectionState.SelectedDives.Contains(log.DiveID)).ToList();
                exportMultipleDives(selectedDives, fileExtension, exporter);

            } else //if there is only one, we export the single selected dive like the original intent
            {
                // With exactly one selection the dive comes from GetCurrentDiveLog, which returns
                // null when the ID is not cached.
                var diveLog = GetCurrentDiveLog(); 
                exportIndividualDive(diveLog, fileExtension, exporter);
            }
        }


        /// <summary>
        /// Copies the current user's database file to a chosen path. The default name combines the
        /// last active username and a file-safe date, and the full destination path is remembered.
        /// </summary>
        public void ExportAsDB()
        {
            var lastLocationString = PlayerPrefs.GetString(DB_EXPORT_LAST_SAVED_KEY, SysEnv.GetFolderPath(SysEnv.SpecialFolder.MyDocuments));
            ShowLoadingDialog("Export Database", "Please wait while we export your database...", MaterialIconHelper.GetIcon(MaterialIconEnum.FILE_UPLOAD), HideLoadingBar);

            FileBrowser.SaveFilePanel("Save", "Pick a location to save the file", lastLocationString, "Tordefen Cloud ("+_userProfiles.GetLastActiveUser().Username+") " + DateTime.Now.ToFileSafeDate(), new []{"db"}, "Ok", (canceled, destFile) =>
            {
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Save File] Canceled");
                    HideLoadingBar();
                    return;
                }

                PlayerPrefs.SetString(DB_EXPORT_LAST_SAVED_KEY, destFile);
                // The copy overwrites an existing file at the destination. The complete alert then
                // hides the progress dialog opened before the panel.
                File.Copy(AccountManager.Instance.GetCurrentDataPath() + "/TordefenDesktop.db", destFile, true);
                ShowExportCompleteAlert(destFile);            
            });
        }

        /// <summary>
        /// Export an individual divelog to a file with a certain exporter
        /// </summary>
        /// <param name="divelog"></param>
        /// <param name="extension"></param>
        /// <param name="exporter"></param>
        private void exportIndividualDive(DiveLog divelog, string extension, IDiveExport exporter)
        {
            // The default file name comes from the dive's GetName. The full chosen path is stored
            // as the next starting location.
            var lastLocationString = PlayerPrefs.GetString(EXPORT_LAST_SAVED_KEY, SysEnv.GetFolderPath(SysEnv.SpecialFolder.MyDocuments));
            ShowLoadingDialog("Export ." + extension, "Please wait while we export your dive...", MaterialIconHelper.GetIcon(MaterialIconEnum.FILE_UPLOAD), HideLoadingBar);

            FileBrowser.SaveFilePanel("Save", "Pick a location to save the file", lastLocationString, divelog.GetName(), new[]{ extension }, "Ok", (canceled, fileNameWithPath) =>
            {
                if (canceled)
                {
                    HideLoadingBar();
                    return;
                }

                PlayerPrefs.SetString(EXPORT_LAST_SAVED_KEY, fileNameWithPath);
                try
                {
                    // Only an IOException from the exporter is turned into the overwrite-error
                    // alert. Any other exception is left to the caller.
                    exporter.ExportDive(divelog, fileNameWithPath);
                    ShowExportCompleteAlert(fileNameWithPath);
                }
                catch (IOException)
                {
                    ShowExportErrorAlert(fileNameWithPath);
                }
            });
        }

        /// <summary>
        /// Export multiple divelogs to a file within a directory
        /// </summary>
        /// <param name="divelogs"></param>
        /// <param name="extension"></param>
        /// <param name="exporter"></param>
        private void exportMultipleDives(List<DiveLog> divelogs, string extension, IDiveExport exporter)
        {
            // A folder is chosen instead of a file, and each dive is written there as its name
            // plus the extension. For folder "C:/Exports", name "Dive 5" and extension "csv", the
            // file is "C:/Exports/Dive 5.csv".
            var lastLocationString = PlayerPrefs.GetString(EXPORT_LAST_SAVED_KEY, SysEnv.GetFolderPath(SysEnv.SpecialFolder.MyDocuments));
            ShowLoadingDialog("Export ." + extension, "Please wait while we export your dive...", MaterialIconHelper.GetIcon(MaterialIconEnum.FILE_UPLOAD), HideLoadingBar);
            
            FileBrowser.OpenFolderPanel("Save", lastLocationString, "Ok", (canceled, path) =>
            {
                if (canceled)
                {
                    UnityEngine.Debug.Log("[Save File] Canceled");
                    HideLoadingBar();
                    return;
                }

                PlayerPrefs.SetString(EXPORT_LAST_SAVED_KEY, path);
                foreach (var log in divelogs)
                {
                    string savePath = Path.Combine(path, log.GetName() + "." + extension);

                    try
                    {
                        // The first IOException shows an error and stops the loop. Files already
                        // written stay on disk, and no completion alert is shown.
                        exporter.ExportDive(log, savePath);
                    }
                    catch (IOException)
                    {
                        ShowExportErrorAlert(savePath);

                        //don't continue to try to export the other dives
                        return;
                    }
                    
                }
                ShowExportCompleteAlert(path);
            });
        }

        #region AlertWindows

        /// <summary>
        /// Every alert in this region hides the progress dialog before showing, so each ends
        /// whatever operation opened it.
        /// </summary>
        private void ShowExportErrorAlert(string fileNameWithPath)
        {
            HideLoadingBar();
            MaterialUI.DialogManager.ShowAlert($"We were unable to overwrite the file: {fileNameWithPath}\n\nPlease ensure the file is not open in another application and try again.", null, "Cancel", "Export Unsuccessful", MaterialIconHelper.GetIcon(MaterialIconEnum.WARNING));
        }

        private void ShowExportCompleteAlert(string fileNameWithPath)
        {
            HideLoadingBar();
            // "Close" only dismisses. The second button opens the exported path in the system
            // folder viewer.
            MaterialUI.DialogManager.ShowAlert("You have successfully exported to: " + fileNameWithPath + "\n\n Would you like to open this file location?", null, "Close", "Export Complete", MaterialIconHelper.GetIcon(MaterialIconEnum.FILE_UPLOAD),
                () => { NativeSystemFolderOpener.OpenSystemFolder(fileNameWithPath); }, "Open File Location");
        }

        private void ShowImportCompleteAlert(int numDivesImported, int numDivesAttempted, int numFiles)
        {
            // Plural suffixes and the "of N" part are dropped when they don't apply. Values 1, 1,
            // 1 give "Imported 1 dive successfully from 1 file.", while 2, 3, 2 give "Imported 2
            // dives of 3 successfully from 2 files.".
            var divesString = numDivesImported == 1 ? "" : "s";
            var filesString = numFiles == 1 ? "" : "s";
            var outOfString = numDivesAttempted == numDivesImported ? "" : (" of " + numDivesAttempted);
            
            HideLoadingBar();
            MaterialUI.DialogManager.ShowAlert($"Imported {numDivesImported} dive{divesString}{outOfString} successfully from {numFiles} file{filesString}.", null, "Ok", "Import Complete", MaterialIconHelper.GetIcon(MaterialIconEnum.FILE_UPLOAD));
        }
        

        private void ShowFailedAlert(string message, string title)
        {
            HideLoadingBar();
            MaterialUI.DialogManager.ShowAlert(message, null, "Ok", title, MaterialIconHelper.GetIcon(MaterialIconEnum.ERROR));
        }
        #endregion
        
        #region IMenuView

        /// <summary>
        /// The menu's visibility is simply this GameObject's active flag.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public bool IsOpen()
        {
            // activeSelf reports this object's own flag, so it can be true while an inactive
            // parent keeps the menu hidden.
            return gameObject.activeSelf;
        }
        #endregion // IMenuView
    }
}
