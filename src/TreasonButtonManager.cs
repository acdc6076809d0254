/*
 * Holds one pending pair of yes/no callbacks behind a global instance: ShowTreasonButton stores
 * them and raises the show event, and each click raises the hide event before running its own
 * callback, if one was given.
 */
using System;
using UnityEngine;

public class TreasonButtonManager
{

	public static readonly TreasonButtonManager I = new TreasonButtonManager();

	public Action OnHideTreasonButton = delegate{};
	public Action OnShowTreasonButton = delegate{};

	private Action callback;
	private Action callbackNo;

	/// <summary>
	/// A later call replaces the callbacks stored by an earlier one.
	/// </summary>
	public void ShowTreasonButton(Action callback, Action callbackNo = null)
	{
		this.callback = callback;
		this.callbackNo = callbackNo;
		OnShowTreasonButton();
	}

	public void HideTreasonButton()
	{
		OnHideTreasonButton();
	}

	public void Click_YesTreason()
	{
		HideTreasonButton();
		if (this.callback != null)
		{
			this.callback();
		}
	}

	public void Click_NoTreason()
	{
		HideTreasonButton();
		if (this.callbackNo != null) {
			this.callbackNo();
		}
	}
}
