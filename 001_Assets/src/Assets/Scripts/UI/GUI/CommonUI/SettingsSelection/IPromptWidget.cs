/*
 * Internal prompt contract: set up with a title and choices, then take an index callback and the
 * currently selected index.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.GUI.CommonUI.SettingsSelection
{
	internal interface IPromptWidget
	{
		void Init(string title, string[] selectionList);		
		void Interact(Action<int> selectionCallback, int selectedIndex);
		void Complete();
	}
}
