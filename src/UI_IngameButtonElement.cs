using DG.Tweening;
using UnityEngine;

// implement this on UI which needs to be disabled when ingame UI buttons are turned off / on
public class UI_IngameButtonElement : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;
		UI_IngameButtonElementsManager.I.RegisterNewElement(this);
	}

	void OnDestroy()
	{
		UI_IngameButtonElementsManager.I.UnregisterElement(this);
	}

	/// <summary>
	/// Fades the canvas group fully in or out over half a second. It does not change
	/// interactability.
	/// </summary>
	public void Toggle(bool enalbe)
	{
		canvasGroup.DOFade(enalbe ? 1 : 0, 0.5f);
	}
}
