using System;

namespace Assets.Scripts.UI.GUI
{
    /// <summary>
    /// One row of the desktop dive list: the values shown and sorted by. Depth is in meters;
    /// SerialNumber holds the computer's name when it is paired with one.
    /// </summary>
    public class DiveListTableData
    {
        public long Id;
        public int DiveNumber;
        public string SerialNumber;
        public string Site;
        public string Location;
        public DateTime Date;
        public string ComputerModel;
        public string DiveType;
        public int DiveLengthSeconds;
        public float Depth;
        public string DiveSummary;
    }
}
