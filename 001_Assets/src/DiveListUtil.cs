/*
 * Builds the rows for the dive list table. It pulls dive logs from the local cache through a
 * filter, converts each log into a table row, and sorts the rows by the chosen sort setting. The
 * comparer flips argument order for descending keys and treats null text as empty.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.GUI;
using Assets.Scripts.UI.GUI.Desktop;

public class DiveListUtil
{
    public static List<DiveListTableData> ProcessRefreshListProc(ILocalCache localCache, Settings.SORT_SETTINGS sortSettings, Func<DiveLog, bool> filterFunc)
    {
        var diveLogSequence = localCache.GetDiveLogList(filterFunc);

        // Each log becomes one row through DesktopDiveList's converter, so the row count equals
        // the number of logs returned.
        var tableRows = diveLogSequence.Select(DesktopDiveList.PackageDiveLogAsTableRow).ToList();
        return SortBySettings(sortSettings, tableRows).ToList();
    }

    public static IEnumerable<DiveListTableData> SortBySettings(Settings.SORT_SETTINGS setting, List<DiveListTableData> diveListTableData)
    {
        // Sorts the given list in place and returns that same list, so the caller's list is
        // reordered. List.Sort is not stable, so rows with equal keys may change their relative
        // order between refreshes.
        diveListTableData.Sort((p1, p2) => CompareDiveListTableData(p1, p2, setting));
        return diveListTableData;
    }

    public static int CompareDiveListTableData(DiveListTableData p1, DiveListTableData p2, Settings.SORT_SETTINGS setting)
    {
        switch(setting)
        {
            // _DESC cases pass p2 first, which List.Sort orders largest first; depths 10, 30, 20
            // become 30, 20, 10. _ASC cases pass p1 first for smallest first, as the mobile list
            // orders them.
            case Settings.SORT_SETTINGS.Depth_DESC:
                return p2.Depth.CompareTo(p1.Depth);
            case Settings.SORT_SETTINGS.Depth_ASC:
                return p1.Depth.CompareTo(p2.Depth);
            case Settings.SORT_SETTINGS.Date_DESC:
                return p2.Date.CompareTo(p1.Date);
            case Settings.SORT_SETTINGS.Date_ASC:
                return p1.Date.CompareTo(p2.Date);
            case Settings.SORT_SETTINGS.DiveComputer_DESC:
                return CompareText(p2.SerialNumber, p1.SerialNumber);
            case Settings.SORT_SETTINGS.DiveComputer_ASC:
                return CompareText(p1.SerialNumber, p2.SerialNumber);
            case Settings.SORT_SETTINGS.DiveLength_DESC:
                return p2.DiveLengthSeconds.CompareTo(p1.DiveLengthSeconds);
            case Settings.SORT_SETTINGS.DiveLength_ASC:
                return p1.DiveLengthSeconds.CompareTo(p2.DiveLengthSeconds);
            case Settings.SORT_SETTINGS.Model_DESC:
                return CompareText(p2.ComputerModel, p1.ComputerModel);
            case Settings.SORT_SETTINGS.Model_ASC:
                return CompareText(p1.ComputerModel, p2.ComputerModel);
            case Settings.SORT_SETTINGS.DiveType_DESC:
                return CompareText(p2.DiveType, p1.DiveType);
            case Settings.SORT_SETTINGS.DiveType_ASC:
                return CompareText(p1.DiveType, p2.DiveType);
            case Settings.SORT_SETTINGS.Location_DESC:
                return CompareText(p2.Location, p1.Location);
            case Settings.SORT_SETTINGS.Location_ASC:
                return CompareText(p1.Location, p2.Location);
            case Settings.SORT_SETTINGS.Number_DESC:
                return p2.DiveNumber.CompareTo(p1.DiveNumber);
            case Settings.SORT_SETTINGS.Number_ASC:
                return p1.DiveNumber.CompareTo(p2.DiveNumber);
            case Settings.SORT_SETTINGS.Site_DESC:
                return CompareText(p2.Site, p1.Site);
            case Settings.SORT_SETTINGS.Site_ASC:
                return CompareText(p1.Site, p2.Site);
            // Any other setting orders by dive number, largest first.
            default:
                return p2.DiveNumber.CompareTo(p1.DiveNumber);
        }
    }

    /// <summary>
    /// When the first value is present, text keys compare with the culture-aware string.CompareTo.
    /// A null first value is compared ordinally as an empty string, so with Site_ASC a null site
    /// against "Reef" gives a negative result and sorts first.
    /// </summary>
    private static int CompareText(string first, string second)
    {
        if (first != null)
            return first.CompareTo(second);

        // A present first value against a null second returns a positive result, so in ascending
        // order a null sorts ahead from either side.
        return string.Compare("", second, StringComparison.Ordinal);
    }
}
