using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.Utility;
using SLS.Widgets.Table;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Table
{
    /// <summary>
    /// The desktop dive list's columns: number, date, site, location, depth, dive time, computer,
    /// model and dive type, each sorted by its own sort setting. A column's header icon shows its
    /// order: "UP" ascending, "DOWN" descending, none when the list is sorted by another column.
    /// </summary>
    public class DiveListColumnComponent : MonoBehaviour, DesktopDiveList.IColumnComponent
    {
        private const string UP = "UP";
        private const string DOWN = "DOWN";

        private static readonly List<(string Header, Settings.SORT_SETTINGS Ascending, Settings.SORT_SETTINGS Descending)> Columns =
            new List<(string, Settings.SORT_SETTINGS, Settings.SORT_SETTINGS)>
            {
                ("#", Settings.SORT_SETTINGS.Number_ASC, Settings.SORT_SETTINGS.Number_DESC),
                ("Date", Settings.SORT_SETTINGS.Date_ASC, Settings.SORT_SETTINGS.Date_DESC),
                ("Site", Settings.SORT_SETTINGS.Site_ASC, Settings.SORT_SETTINGS.Site_DESC),
                ("Location", Settings.SORT_SETTINGS.Location_ASC, Settings.SORT_SETTINGS.Location_DESC),
                ("Depth", Settings.SORT_SETTINGS.Depth_ASC, Settings.SORT_SETTINGS.Depth_DESC),
                ("Time", Settings.SORT_SETTINGS.DiveLength_ASC, Settings.SORT_SETTINGS.DiveLength_DESC),
                ("Computer", Settings.SORT_SETTINGS.DiveComputer_ASC, Settings.SORT_SETTINGS.DiveComputer_DESC),
                ("Model", Settings.SORT_SETTINGS.Model_ASC, Settings.SORT_SETTINGS.Model_DESC),
                ("Mode", Settings.SORT_SETTINGS.DiveType_ASC, Settings.SORT_SETTINGS.DiveType_DESC)
            };

        /// <summary>
        /// Adds the columns; the column of the current sort setting gets headerIconStr when that
        /// setting is ascending, the other icon when it is descending.
        /// </summary>
        public void SetColumns(SLS.Widgets.Table.Table table, string headerIconStr)
        {
            var setting = Settings.sortSetting;
            var otherIcon = headerIconStr == UP ? DOWN : UP;
            foreach (var column in Columns)
            {
                string icon = null;
                if (setting == column.Ascending)
                {
                    icon = headerIconStr;
                }
                else if (setting == column.Descending)
                {
                    icon = otherIcon;
                }

                table.AddTextColumn(column.Header, icon, 40, 400);
            }
        }

        public Datum ComposeTableRow(DiveListTableData data)
        {
            var row = Datum.Body(data.Id.ToString(CultureInfo.InvariantCulture));
            row.elements.Add(data.DiveNumber.ToString(CultureInfo.InvariantCulture));
            row.elements.Add(Settings.FormatDateString(data.Date));
            row.elements.Add(data.Site);
            row.elements.Add(data.Location);
            row.elements.Add(UnitFormatter.AutomaticConverterString(data.Depth, (int)Settings.LengthUnits.Metric, 1));
            row.elements.Add(UnitFormatter.FriendlyTimeFromSeconds(data.DiveLengthSeconds));
            row.elements.Add(data.SerialNumber);
            row.elements.Add(data.ComputerModel);
            row.elements.Add(data.DiveType);
            return row;
        }

        /// <summary>
        /// A column showing "UP" sorts descending; any other click sorts it ascending. The list
        /// turns the icon afterwards.
        /// </summary>
        public void SortBySelectedColumn(SLS.Widgets.Table.Table table, Column sortColumn)
        {
            var index = table.columns.IndexOf(sortColumn);
            if (index < 0 || index >= Columns.Count)
            {
                return;
            }

            Settings.sortSetting = sortColumn.headerIcon == UP ? Columns[index].Descending : Columns[index].Ascending;
        }
    }
}
