/*
 * Holds left and top label arrays plus a jagged array of string values.
 */
using UnityEngine;

namespace Assets.Scripts.Utility
{
	public struct TableValues
	{
		public string[] leftLabels;
		public string[] topLabels;
		public string[][] values;
	}
}
