/*
 * Holds one dive's row data: the numeric fields drive MobileDiveList's sorting, the text fields
 * and image fill the row, and DiveID is what a click reports.
 */
using System;
using MaterialUI;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.Mobile
{
	[Serializable]
	public class MobileDiveListItemModel
	{
		[SerializeField]
		public long DiveID { get; set; }
		public float Depth { get; set; }
		public TimeSpan DiveTime { get; set; }
		public int DiveNumber { get; set; }
		public DateTime Date { get; set; }
		public string DiveNumberText;
		public string TopLeftText;
		public string TopRightText;
		public string BottomLeftText;
		public string BottomRightText;
		public string DiveComputerNameText;
		public ImageData ImageData;
	}
}
