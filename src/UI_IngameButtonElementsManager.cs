/*
 * Keeps a global list of in-game button elements plus the current on/off state, so elements that
 * register late fade straight to that state, and ToggleUIButtons fades every registered element.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_IngameButtonElementsManager
{

	public static readonly UI_IngameButtonElementsManager I = new UI_IngameButtonElementsManager();

	private List<UI_IngameButtonElement> elements = new List<UI_IngameButtonElement>();
	private bool isOn = false;

	public void RegisterNewElement(UI_IngameButtonElement element)
	{
		// A duplicate is not added a second time but is still set to the current state.
		if (!elements.Contains(element))
			elements.Add(element);
		element.Toggle(isOn);
	}

	public void UnregisterElement(UI_IngameButtonElement element)
	{
		elements.Remove(element);
	}

	public void ToggleUIButtons(bool enable)
	{
		isOn = enable;
		foreach (var element in elements)
		{
			element.Toggle(isOn);
		}
	}
}
