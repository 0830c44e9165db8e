/*
 * Keeps the app's user preferences as static state backed by Unity PlayerPrefs, and formats unit
 * labels, dates and the canvas scale from them. Initialize must run at startup. It loads or
 * creates a persistent device ID, then SetCurrentSettings copies the stored unit, date, time,
 * text-size and auto-time choices into static fields. After that, each Set* method assigns its
 * property, which raises SettingsChanged only on a real change, and then writes the pref only if
 * the stored number differs. Graph and auto-sync settings read and write PlayerPrefs on every
 * access, while the sort order is cached after its first read.
 */
using System;
using UnityEngine;

/// <summary>
/// Every member is static, so no instance of this component is needed to read or change a setting.
/// </summary>
public class Settings : MonoBehaviour {

  public const string PREF_IsAutoSyncEnabled = "IsAutoSyncEnabledIndex";
  public const string PREF_AutoSyncLocalChangeDelayIndex = "AutoSyncLocalChangeDelayIndex";
  public const string PREF_AutoSyncPollFrequencyIndex = "AutoSyncPollFrequencyIndex";
  public const string PREF_AutoSaveNoteChangeDelayIndex = "AutoSaveNoteChangeDelayIndex";
  public const string PREF_AutoSyncMiniStatusVisibleIndex = "AutoSyncMiniStatusVisibleIndex";

  private const string PREF_GRID_LINE_STYLE = "PrefGridLineStyle";

  private const string PrefGraphTechnicalDivePlotToggle = "PrefGraphTechnicalDivePlotToggle";

  public static bool DebugMode;
  //PlayerPref Key Strings
  public const string YEAR_MONTH_DAY = "yyyy-MM-dd";
  public const string MONTH_DAY_YEAR = "MM/dd/yyyy";
  public const string DAY_MONTH_YEAR = "dd/MM/yyyy";
  public const string LONG_DATE_FORMAT = "ddd, dd MMMM yyyy HH:mm";
  public const string DEPTH_UNITS_KEY = "LengthUnits";
  public const string TEMPERATURE_UNITS_KEY = "TemperatureUnits";
  public const string TANK_UNITS_KEY = "TankUnits";
  public const string DATE_UNITS_KEY = "DateFormat";
  public const string TIME_UNITS_KEY = "TimeFormat";
  public const string SYNC_TIME_KEY = "LastTimeSynced";
  public const string SORT_SETTING_KEY = "SortSetting";
  public const string DEVICE_UNIQUE_ID_KEY = "DeviceUniqueIdentifier";
  public const string DIVE_COMPUTER_KEY = "DC";
  public const string TEXT_SIZE_KEY = "UserTextSizePref";
  public const string AUTO_TIME_ENABLED = "AutoTimeEnabled";
  
  public const string METERS = "m";
  public const string FEET = "ft";

  public const string RECORDS_LIST_VERSION = "4";
  
  /// <summary>
  /// These are base canvas scales picked by ScreenDPIPrefs in GetDpiPref, before they are adjusted
  /// for the screen's dpi.
  /// </summary>
  public const float AUTO_CANVAS_SCALER_VALUE = .65f;
  public const float SMALL_CANVAS_SCALER_VALUE = .55f;
  public const float MEDIUM_CANVAS_SCALER_VALUE = .8f;
  public const float LARGE_CANVAS_SCALER_VALUE = .95f;

  public static int TotalNumberOfSavedDiveComputers = 0;

  public enum LengthUnits { Metric, Imperial };
  public enum TemperatureUnits { Celcius, Fahrenheit };
  public enum TankUnits { PSI, Bar};
  public enum DateTimeUnits { YMD, DMY, MDY };
  public enum TimeUnits { AMPM, HRS24 }; //12h = 0, 24h = 1
  public enum ScreenDPIPrefs { Auto, Small, Medium, Large };
  /// <summary>
  /// The sort setting is stored by member name, not by number, so renaming a member orphans stored
  /// values, while reordering members does not.
  /// </summary>
  public enum SORT_SETTINGS {
    Number_ASC, //0
    Number_DESC, //1
    Date_ASC, //2
    Date_DESC, //3

    DiveLength_ASC, //4
    DiveLength_DESC, //5
    Depth_ASC, //6
    Depth_DESC, //7

    Location_ASC, //8
    Location_DESC, //9
    Site_ASC, //10
    Site_DESC, //11

    DiveComputer_ASC, //12
    DiveComputer_DESC, //13
    Model_ASC, //14
    Model_DESC, //15

    DiveType_ASC, //16
    DiveType_DESC, //17

    None
  };
  /// <summary>
  /// None doubles as "not loaded yet": while the field is None, the sortSetting getter rereads
  /// PlayerPrefs on each access.
  /// </summary>
  private static SORT_SETTINGS _sortSetting = SORT_SETTINGS.None;

  public static string FriendlyTankUnit {
    get {
      return TankUnit == TankUnits.PSI ? "PSI" : "Bar";
    }
  }

  public static string FriendlyLengthUnit {
    get {
      return LengthUnit == LengthUnits.Metric ? METERS : FEET;
    }
  }

  public static string FriendlyTemperatureUnit {
    get {
      return TemperatureUnit == TemperatureUnits.Celcius ? "°C" : "°F";
    }
  }

  //Method to initialize the settings on startup
  public static void Initialize() {
    // The device ID is loaded first. SetCurrentSettings then raises SettingsChanged and dpiChanged
    // only for handlers already subscribed, so code that subscribes later must read the properties
    // to get the startup values.
    InitializeDeviceUniqueIdentifier();

    DebugMode = true;
    DebugMode = false;
    SetCurrentSettings();
    // Caps rendering at 20 frames per second on mobile platforms and 30 elsewhere.
    Application.targetFrameRate = Application.isMobilePlatform ? 20 : 30;
    // Keeps the player updating while the application window is not focused.
    Application.runInBackground = true;
  }

  private static string _deviceUniqueIdentifier = "";

  private static void InitializeDeviceUniqueIdentifier() {
    _deviceUniqueIdentifier =
        PlayerPrefs.GetString(DEVICE_UNIQUE_ID_KEY, string.Empty);
    // An ID that is already stored is kept, so the same GUID is reused across launches.
    if (_deviceUniqueIdentifier != string.Empty) return;

    _deviceUniqueIdentifier = Guid.NewGuid().ToString();

    PlayerPrefs.SetString(DEVICE_UNIQUE_ID_KEY,  _deviceUniqueIdentifier);
  }

  public static int DesktopDiveTimePickerFormatSelection {
    get {
      return PlayerPrefs.GetInt("DesktopDiveTimePickerFormatSelection", 0);
    }
    set {
      PlayerPrefs.SetInt("DesktopDiveTimePickerFormatSelection", value);
    }
  }


  //Sets a pref value to be read by a PlayerPrefs.Get. Only if adjustment is needed
  private static void SetPrefIntUnit (string unitKey, int value, bool log = false, bool forceSave = false ) {
    if (log) {
      LogManager.Trace(string.Format("Settings.SetPrefIntUnit: Pref[{0}] old[{1}] value[{2}]",
                                     unitKey, PlayerPrefs.GetInt(unitKey), value));
    }
    // GetInt returns 0 for a missing key, so writing 0 to a key that was never set is skipped; the
    // key stays absent but still reads back as 0. Without forceSave, the write reaches disk only
    // when Unity next saves prefs.
    if (PlayerPrefs.GetInt(unitKey) == value) return;
    PlayerPrefs.SetInt(unitKey, value);
    if (forceSave) {
      PlayerPrefs.Save();
    }
  }

  public static LengthUnits LengthUnit {
    get {
      return _lengthUnit;
    }
    set {
      // The equality guard raises SettingsChanged only on a real change, so assigning the current
      // unit is a no-op. The same pattern holds for the temperature, tank, date and time setters
      // below.
      if (_lengthUnit == value) return;
      _lengthUnit = value;
      OnSettingsChanged();
    }
  }

  public static void SetLengthUnits(LengthUnits unit) {
    // The property is set before the pref is written, so SettingsChanged handlers run while
    // PlayerPrefs still holds the old number and should read the property instead.
    LengthUnit = unit;
    SetPrefIntUnit(DEPTH_UNITS_KEY, (int)unit);
  }

  public static TemperatureUnits TemperatureUnit {
    get {
      return _temperatureUnit;
    }
    set {
      if (_temperatureUnit == value) return;
      _temperatureUnit = value;
      OnSettingsChanged();
    }
  }

  public static void SetTemperatureUnit(TemperatureUnits unit) {
    TemperatureUnit = unit;
    SetPrefIntUnit(Settings.TEMPERATURE_UNITS_KEY, (int)unit);
  }

  public static TankUnits TankUnit {
    get {
      return _tankUnit;
    }
    set {
      if (_tankUnit == value) return;
      _tankUnit = value;
      OnSettingsChanged();
    }
  }

  public static void SetTankUnits(TankUnits unit) {
    TankUnit = unit;
    SetPrefIntUnit(TANK_UNITS_KEY, (int)unit);
  }

  public static DateTimeUnits DateFormat {
    get {
      return _dateFormat;
    }
    set {
      if (_dateFormat == value) return;
      _dateFormat = value;
      OnSettingsChanged();
    }
  }

  public static void SetDateUnits(DateTimeUnits unit) {
    DateFormat = unit;
    SetPrefIntUnit(DATE_UNITS_KEY, (int)unit);
  }

  public static TimeUnits TimeFormat {
    get {
      return _timeFormat;
    }
    set {
      if (_timeFormat == value) return;
      _timeFormat = value;
      OnSettingsChanged();
    }
  }

  public static void SetTimeFormat(TimeUnits unit) {
    TimeFormat = unit;
    SetPrefIntUnit(TIME_UNITS_KEY, (int)unit);
  }

  public static ScreenDPIPrefs ScreenDPIPref {
    get {
      return _ScreenDPIPref;
    }
    set {
      // Unlike the unit setters, this one has no equality check, so every assignment, including
      // the one at startup, raises dpiChanged with a freshly computed scale.
      _ScreenDPIPref = value;
      DPIChanged(Settings.GetDpiPref());
    }
  }

  public static void SetDPI(ScreenDPIPrefs unit) {
    ScreenDPIPref = unit;
    SetPrefIntUnit(TEXT_SIZE_KEY, (int)unit);
  }

  public static int GraphGridStyleState {
    // A missing key reads as 0. The setter raises SettingsChanged even when the value is
    // unchanged.
    get { return PlayerPrefs.GetInt(PREF_GRID_LINE_STYLE); }
    set {
      PlayerPrefs.SetInt(PREF_GRID_LINE_STYLE, value);
      OnSettingsChanged();
    }
  }

  public static int GraphTechnicalDivePlotToggleState {
    get {
      return PlayerPrefs.GetInt(PrefGraphTechnicalDivePlotToggle);
    }
    set {
      PlayerPrefs.SetInt(PrefGraphTechnicalDivePlotToggle, value);
      OnSettingsChanged();
    }
  }

  public static SORT_SETTINGS sortSetting {
    get {
      if (_sortSetting == SORT_SETTINGS.None) {
        // A missing key returns the name "None", which maps back to None, so the setting stays
        // unset until a value is assigned.
        _sortSetting = getSortSettingFromString(PlayerPrefs.GetString(SORT_SETTING_KEY, SORT_SETTINGS.None.ToString()));
      }
      return _sortSetting;
    }set {
      _sortSetting = value;
      PlayerPrefs.SetString(SORT_SETTING_KEY, _sortSetting.ToString());
    }
  }

  /// <summary>
  /// Compares the text against each member's name in turn. Any text that matches no sortable
  /// member, including "None", returns None.
  /// </summary>
  private static SORT_SETTINGS getSortSettingFromString(string setting) {
    if (SORT_SETTINGS.Number_ASC.ToString() == setting) {
      return SORT_SETTINGS.Number_ASC;
    } else if (SORT_SETTINGS.Number_DESC.ToString() == setting) {
      return SORT_SETTINGS.Number_DESC;
    } else if (SORT_SETTINGS.Date_ASC.ToString() == setting) {
      return SORT_SETTINGS.Date_ASC;
    } else if (SORT_SETTINGS.Date_DESC.ToString() == setting) {
      return SORT_SETTINGS.Date_DESC;
    } else if (SORT_SETTINGS.DiveLength_ASC.ToString() == setting) {
      return SORT_SETTINGS.DiveLength_ASC;
    } else if (SORT_SETTINGS.DiveLength_DESC.ToString() == setting) {
      return SORT_SETTINGS.DiveLength_DESC;
    } else if (SORT_SETTINGS.Depth_DESC.ToString() == setting) {
      return SORT_SETTINGS.Depth_DESC;
    } else if (SORT_SETTINGS.Depth_ASC.ToString() == setting) {
      return SORT_SETTINGS.Depth_ASC;
    } else if (SORT_SETTINGS.Location_ASC.ToString() == setting) {
      return SORT_SETTINGS.Location_ASC;
    } else if (SORT_SETTINGS.Location_DESC.ToString() == setting) {
      return SORT_SETTINGS.Location_DESC;
    } else if (SORT_SETTINGS.Site_ASC.ToString() == setting) {
      return SORT_SETTINGS.Site_ASC;
    } else if (SORT_SETTINGS.Site_DESC.ToString() == setting) {
      return SORT_SETTINGS.Site_DESC;
    } else if (SORT_SETTINGS.DiveComputer_ASC.ToString() == setting) {
      return SORT_SETTINGS.DiveComputer_ASC;
    } else if (SORT_SETTINGS.DiveComputer_DESC.ToString() == setting) {
      return SORT_SETTINGS.DiveComputer_DESC;
    } else if (SORT_SETTINGS.DiveType_ASC.ToString() == setting) {
      return SORT_SETTINGS.DiveType_ASC;
    } else if (SORT_SETTINGS.DiveType_DESC.ToString() == setting) {
      return SORT_SETTINGS.DiveType_DESC;
    } else if (SORT_SETTINGS.Model_ASC.ToString() == setting) {
      return SORT_SETTINGS.Model_ASC;
    } else if (SORT_SETTINGS.Model_DESC.ToString() == setting) {
      return SORT_SETTINGS.Model_DESC;
    } else {
      return SORT_SETTINGS.None;
    }
  }

  private static void OnSettingsChanged() {
    // The delegate is null when nothing has subscribed, so the check keeps the call from throwing.
    if (SettingsChanged != null) {
      SettingsChanged();
    }
  }

  private static void DPIChanged(float desiredDpi) {
    if (dpiChanged != null) {
      dpiChanged(desiredDpi);
    }
  }

  public static float GetDpiPref() {
    float desiredDpi;
    // The default branch covers numbers outside the enum, which can come from the cast of the
    // stored pref in SetCurrentSettings.
    switch (Settings.ScreenDPIPref) {
      case Settings.ScreenDPIPrefs.Auto: {
          desiredDpi = AUTO_CANVAS_SCALER_VALUE;
          break;
        }
      case Settings.ScreenDPIPrefs.Small: {
          desiredDpi = SMALL_CANVAS_SCALER_VALUE;
          break;
        }
      case Settings.ScreenDPIPrefs.Medium: {
          desiredDpi = MEDIUM_CANVAS_SCALER_VALUE;
          break;
        }
      case Settings.ScreenDPIPrefs.Large: {
          desiredDpi = LARGE_CANVAS_SCALER_VALUE;
          break;
        }
      default: {
          desiredDpi = AUTO_CANVAS_SCALER_VALUE;
          break;
        }
    }
    // The chosen scale is multiplied by Screen.dpi / 100. For example, Medium at 200 dpi gives 0.8
    // * 2 = 1.6. Unity reports 0 dpi when it cannot determine it, and then the chosen scale is used as is.
    if (Screen.dpi > 0f) {
      desiredDpi = desiredDpi *
                   (Screen.dpi / 100f); //Make smaller for high resultion devices.
    }
    return desiredDpi;
  }

  public static DateTime UserVisibleLastTimeSynced {
    get {
      // The key is prefixed with the current account's data path, so each account keeps its own
      // time. The time is stored as a DateTime.ToBinary number in text. The default "0" decodes to
      // DateTime.MinValue, and text that is not a number makes Convert.ToInt64 throw.
      return DateTime.FromBinary(
          Convert.ToInt64(
              PlayerPrefs.GetString(AccountManager.Instance.GetCurrentDataPath() + Settings.SYNC_TIME_KEY, "0")));
    }
    set {
      PlayerPrefs.SetString(AccountManager.Instance.GetCurrentDataPath() + Settings.SYNC_TIME_KEY,
                            value.ToBinary().ToString());
    }
  }

  public static int GetExpectedCloudVersion {
    get {
      return 1;
    }
  }

  public static string DeviceUniqueIdentifier {
    get {
      // If this is read before Initialize, the ID is loaded or created here on first access.
      if (string.IsNullOrEmpty(_deviceUniqueIdentifier)) {
        InitializeDeviceUniqueIdentifier();
      }
      return _deviceUniqueIdentifier;
    }
  }

  public static bool AutoUpdateTimeEnabled {
    get {
      return _autoUpdateTimeEnabled;
    }
    set {
      _autoUpdateTimeEnabled = value;
      // Stored as the text "True" or "False"; SetCurrentSettings treats anything other than
      // "False", including a missing key, as enabled.
      PlayerPrefs.SetString(AUTO_TIME_ENABLED, value ? "True" : "False");
    }
  }

  public static string FormatDateString(DateTime value) {
    // YMD gives yyyy-MM-dd, DMY gives dd/MM/yyyy, and any other value, MDY included, gives
    // MM/dd/yyyy. In .NET format strings, "/" is replaced by the current culture's date separator.
    if (Settings.DateFormat == Settings.DateTimeUnits.YMD) {
      return value.ToString(Settings.YEAR_MONTH_DAY);
    } else {
      return value.ToString(Settings.DateFormat == Settings.DateTimeUnits.DMY ? Settings.DAY_MONTH_YEAR : Settings.MONTH_DAY_YEAR);
    }
  }

  public static string LongFormatDateString(DateTime value) {
    return value.ToString(Settings.LONG_DATE_FORMAT);
  }

  private static bool _autoUpdateTimeEnabled = true;

  public static void RestrictScreenDim() {
    // NeverSleep keeps the display on; AllowScreenDim hands control back to the device's own
    // timeout.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

  public static void AllowScreenDim() {
    Screen.sleepTimeout = SleepTimeout.SystemSetting;
  }

  //Function to read the player preferences for each preference and sets the local copy of the pref.
  private static void SetCurrentSettings() {
    // An unset key reads as 0, so a first launch gets Celsius, metric and PSI, and any stored
    // number other than 0 selects the second choice. These assignments go through the property
    // setters and raise SettingsChanged only when the result differs from the field's current
    // value.
    TemperatureUnit = PlayerPrefs.GetInt(TEMPERATURE_UNITS_KEY) == 0 ? TemperatureUnits.Celcius : TemperatureUnits.Fahrenheit;
    LengthUnit = PlayerPrefs.GetInt(DEPTH_UNITS_KEY) == 0 ? LengthUnits.Metric : LengthUnits.Imperial;
    TankUnit = PlayerPrefs.GetInt(TANK_UNITS_KEY) == 0 ? TankUnits.PSI : TankUnits.Bar;
    // Assigning the fields directly skips SettingsChanged for the date and time formats, and the
    // stored number is cast without a range check.
    _dateFormat = (DateTimeUnits)PlayerPrefs.GetInt(DATE_UNITS_KEY);
    _timeFormat = (TimeUnits)PlayerPrefs.GetInt(TIME_UNITS_KEY);
    // This assignment always raises dpiChanged, even when it matches the default Auto.
    ScreenDPIPref = (ScreenDPIPrefs) PlayerPrefs.GetInt(TEXT_SIZE_KEY);
    AutoUpdateTimeEnabled = PlayerPrefs.GetString(AUTO_TIME_ENABLED) != "False";
  }

  public static TemperatureUnits ToTemperatureUnits(LengthUnits lengthUnits) {
    // Any value outside the two declared members falls through to the exception.
    switch (lengthUnits) {
      case LengthUnits.Metric: {
        return TemperatureUnits.Celcius;
      }
      case LengthUnits.Imperial: {
        return TemperatureUnits.Fahrenheit;
      }
    }
    throw new ArgumentOutOfRangeException("Length Units [" + lengthUnits + "] Not Supported");
  }

  public static bool IsAutoSyncEnabled {
    get {
      // The default of 1 means auto-sync counts as enabled until it is explicitly turned off.
      return PlayerPrefs.GetInt(PREF_IsAutoSyncEnabled, 1) == 1;
    }
    set {  
      PlayerPrefs.SetInt(PREF_IsAutoSyncEnabled, value ? 1 : 0);
      OnSettingsChanged();
    }
  }

  /// <summary>
  /// This returns a stored index whose meaning is left to its callers; it is 0 when unset, and
  /// every assignment raises SettingsChanged.
  /// </summary>
  public static int AutoSyncLocalChangeDelayIndex {
    get {
      return PlayerPrefs.GetInt(PREF_AutoSyncLocalChangeDelayIndex, 0);;
    }
    set {  
      PlayerPrefs.SetInt(PREF_AutoSyncLocalChangeDelayIndex, value);
      OnSettingsChanged();
    }
  }

  public static int AutoSyncPollFrequencyIndex {
    get {
      return PlayerPrefs.GetInt(PREF_AutoSyncPollFrequencyIndex, 0);;
    }
    set {  
      PlayerPrefs.SetInt(PREF_AutoSyncPollFrequencyIndex, value);
      OnSettingsChanged();
    }
  }

  public static int AutoSaveNoteIntervalIndex {
    get {
      return PlayerPrefs.GetInt(PREF_AutoSaveNoteChangeDelayIndex, 0);
    }
    set {  
      PlayerPrefs.SetInt(PREF_AutoSaveNoteChangeDelayIndex, value);
      OnSettingsChanged();
    }
  }

  public static int AutoSyncMiniStatusVisible {
    get {
      return PlayerPrefs.GetInt(PREF_AutoSyncMiniStatusVisibleIndex, 0);
    }
    set {
      PlayerPrefs.SetInt(PREF_AutoSyncMiniStatusVisibleIndex, value);
      OnSettingsChanged();
    }
  }

  //Events
  public static System.Action SettingsChanged;
  /// <summary>
  /// Handlers receive the result of GetDpiPref, which is the base scale for the chosen text size
  /// multiplied by Screen.dpi / 100 when the dpi is known.
  /// </summary>
  public static System.Action<float> dpiChanged;

  /// <summary>
  /// Writing this field directly bypasses the ScreenDPIPref setter, so dpiChanged is not raised.
  /// </summary>
  public static ScreenDPIPrefs _ScreenDPIPref;

  //Handle each unit as a different type so the compiler will prevent incorrect value assigmnet.
  static LengthUnits _lengthUnit;
  static TemperatureUnits _temperatureUnit;
  static TankUnits _tankUnit;
  static DateTimeUnits _dateFormat;
  static TimeUnits _timeFormat;

}
