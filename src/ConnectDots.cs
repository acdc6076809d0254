/*
 * Lets the player drag one finger across a set of landmarks to draw a continuous Vectrosity line
 * through them. When every landmark has been joined, the success event fires and the line rewinds.
 * The points list is shared by the line, the demo coroutine, touch handling and the rewind. Until
 * the tutorial is dismissed, Update ignores touches while a looping demo draws on that list.
 * Letting go early either rewinds or resets, and each rewind chain ends in Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class ConnectDots : MonoBehaviour
{
	[SerializeField] float touchThreshold;
	[SerializeField] Landmark[] landmarks;
	[SerializeField] Canvas canvas;
	Transform drawTransform;
	[SerializeField] Material lineMaterial;
	[SerializeField] Color lineColor;

	/// <summary>
	/// The line is built over this list, so every change shows on the next Draw; during a touch the
	/// last entry is the moving tip and joined landmark positions sit before it.
	/// </summary>
	List<Vector2> points = new List<Vector2>();

	/// <summary>
	/// Parallel to landmarks: index i marks landmarks[i] as joined, and selectedDotsCount tracks
	/// how many are set.
	/// </summary>
	bool[] selectedDots;
	int selectedDotsCount;

	VectorLine line;

	public event Action OnGameSuccess;
	public event Action OnGameReset;

	bool isRewinding;

	bool addedExtraFingerPoint;

	[SerializeField] RectTransform lineParent;

	[SerializeField] GameObject tutorial;

	[SerializeField] int minigameVersion = 1;
	bool demoing = true;
	[SerializeField] Landmark[] demoPoints;
	Tween demoTween;

	[SerializeField] float rewindSpeed = 100;

	void Start()
	{
		drawTransform = GetComponent<RectTransform>();

		// Scales the width against a 1080-pixel-wide screen, e.g. 2160 pixels gives 2, so the line
		// is 160 pixels thick.
		float pixelsNeeded = Screen.width / 1080f;

		line = new VectorLine("line", points, pixelsNeeded * 80, LineType.Continuous, Joins.Weld);
		line.material = lineMaterial;
		line.color = lineColor;
		line.maxWeldDistance = 0;
		line.rectTransform.SetParent(lineParent);
		line.drawTransform = drawTransform;

		selectedDots = new bool[landmarks.Length];

		StartMiniGame();

		// The demo shows only when the stored version differs, so raising minigameVersion shows it
		// again.
		if (PlayerPrefs.GetInt("minigame_tut") != minigameVersion)
		{
			StartCoroutine(AnimateDemoLine());
		}
		else
		{
			demoing = false;
			Destroy(tutorial);
		}
	}

	 IEnumerator AnimateDemoLine()
	{
		while (demoing)
		{
			points.Clear();
			// The second copy is the tip the tween drags toward each next point; once it arrives,
			// a fixed copy is appended so the next segment starts there.
			points.Add(demoPoints[0].Position);
			points.Add(demoPoints[0].Position);
			for (int i = 1; i < demoPoints.Length; i++)
			{
				Vector2 curPoint = demoPoints[i].Position;

				bool tweening = true;

				demoTween = DOTween.To(() => points[points.Count - 1], x => points[points.Count - 1] = x, curPoint, 1f)
					.OnComplete(() => { tweening = false; });

				while (demoing && tweening)
				{
					yield return null;
				}

				if (!demoing)
				{
					break;
				}

				demoPoints[i].PlayHitAnimation();

				points.Add(curPoint);
			}

			if (demoing)
			{
				yield return new WaitForSeconds(1);
			}
		}
	}

	public void Click_StopDemo()
	{
		demoing = false;

		tutorial.GetComponent<CanvasGroup>().DOFade(0, 1).OnComplete(() => { Destroy(tutorial); });

		PlayerPrefs.SetInt("minigame_tut", minigameVersion);

		// The running demo segment would go on writing its tip into the cleared list.
		demoTween.Kill();
		points.Clear();
	}

	void Update()
	{
		if(demoing)
		{
			return;
		}

		if (isRewinding)
		{
			return;
		}

		if(ChannelSwitchManager.I.isSwitching || ChannelSwitchManager.I.currentSwitchState == ChannelSwitchManager.SiwtchState.ON)
		{
			return;
		}

		// Any other touch count, including two fingers, is treated as a release.
		if (Input.touchCount == 1)
		{
			Vector2 pos = Input.GetTouch(0).position;

			// The first frame of a touch appends the tip point that follows the finger.
			if (!addedExtraFingerPoint)
			{
				addedExtraFingerPoint = true;

				points.Add(lineParent.InverseTransformPoint(pos));
			}

			if (points.Count > 1)
			{
				// Moves a fraction deltaTime*5 of the gap each frame, e.g. about 0.08 at 60 fps,
				// so the tip trails the finger smoothly.
				points[points.Count - 1] = Vector2.Lerp(points.Peek(), lineParent.InverseTransformPoint(pos), Time.deltaTime * 5);
			}
			else
			{
				points[points.Count - 1] = lineParent.InverseTransformPoint(pos);
			}

			for (int i = 0; i < landmarks.Length; i++)
			{
				if (landmarks[i].PointInRect(lineParent.TransformPoint(points.Peek())))
				{
					if (!selectedDots[i])
					{
						selectedDots[i] = true;
						selectedDotsCount++;
						// A count of 1 means only the tip exists, so a landmark touched at the
						// start joins without animation.
						if (points.Count > 1) landmarks[i].PlayHitAnimation();

						// Inserted before the tip so the tip stays last.
						points.Insert(points.Count - 1, landmarks[i].Position);
						line.Draw();

						if(selectedDotsCount == landmarks.Length)
						{
							StartFallback();
						}

					}
					else
					{
						// Touching an already joined landmark stops the scan for this frame.
						break;
					}
				}
			}
		}
		else
		{
			if (addedExtraFingerPoint)
			{
				// On release, more than two points means at least two landmarks plus the tip; the
				// tip is dropped and the line rewinds without a win, otherwise everything resets.
				if (points.Count > 2)
				{
					points.Pop();
					StartCoroutine(Rewind());
				}
				else
				{
					Reset();
				}
			}
		}
	}

	void LateUpdate()
	{
		line.Draw();
	}

	void StartFallback()
	{
		OnGameSuccess?.Invoke();
		MilitaryChannelFadeManager.I.FadeIn();
		StartCoroutine(Rewind());
	}

	public void StartMiniGame()
	{
		// Unity calls Update and LateUpdate only while enabled.
		enabled = true;
	}

	public void StopMiniGame()
	{
		enabled = false;
	}

	void Reset()
	{
		selectedDots = new bool[landmarks.Length];
		selectedDotsCount = 0;
		points.Clear();
		line.Draw();
		addedExtraFingerPoint = false;
		OnGameReset?.Invoke();
		MilitaryChannelFadeManager.I.FadeOut();
	}

	void DitchLine()
	{
		for (int i = 0; i < selectedDots.Length; i++)
		{
			selectedDots[i] = false;
		}
	}

	/// <summary>
	/// Moves the last point toward the one before it at rewindSpeed units per second until they are
	/// within 0.1. It then removes that point and restarts itself until fewer than two points
	/// remain. isRewinding keeps Update from taking input throughout.
	/// </summary>
	IEnumerator Rewind()
	{
		isRewinding = true;
		Vector2 position = points.Peek();
		Vector2 positionBefore = points.Peek(1);
		while ((positionBefore - position).sqrMagnitude > 0.01f)
		{
			position = Vector2.MoveTowards(position, positionBefore, Time.deltaTime * rewindSpeed);
			points[points.Count - 1] = position;
			line.Draw();
			yield return null;
		}

		points.RemoveAt(points.Count - 1);
		if (points.Count >= 2)
		{
			StartCoroutine(Rewind());
		}
		else
		{
			Reset();
			isRewinding = false;
		}
	}
}
