/*
 * Animates three UI images (top, bottom and left) between colour sets chosen by mood, and can add
 * a slow noise drift to them. SetMood and SetMoodsOverTime build one DOTween master sequence of
 * back-to-back transitions, and each transition fades all three images at once with its own start
 * delay per image. When the drift flag is on, the sequence's end or kill records the colours it
 * reached, and Update then jitters around those colours. OverrideMood pauses the sequence, snaps
 * to another mood's colours and moves the object to the front; ResetMood undoes both and resumes
 * the sequence. The component registers with MoodManager in Start and unregisters in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class SkyboxGradient : MonoBehaviour, I_MoodEffect
{
	#region Inspector Fields

	[Header("Animatable References")]
	[SerializeField]
	private Image moodImgTop;
	[SerializeField]
	private Image moodImgLeft;
	[SerializeField]
	private Image moodImgBot;

	[SerializeField]
	[Header("Color Shift (deprecated)")]
	private bool useWaberGefuddel = false;
	[SerializeField] private float colorShiftSpeed = 1f;
	/// <summary>
	/// The magnitude is counted in 0–255 colour steps and MixColorWithNoise divides it by 255, so
	/// 255 allows about ±0.5 per channel and the default 1 about ±0.002.
	/// </summary>
	[Range(0f, 255f)]
	[SerializeField] private float colorShiftMagnitude = 1f;
	[SerializeField] private float timeToFullShifting = 1f;
	[SerializeField] private bool shiftColorsAlways = false;

	[SerializeField]
	private float transitionTimeDefault = 2f;


	#endregion
	#region Settings, Fields and Properties

	private const string SHADERBOTTOMCOLOR = "_Color1";
	private const string SHADERTOPCOLOR = "_Color2";

	/// <summary>
	/// Index of the next entry in delaysForMoodsFromBeginning; it only grows, so each entry serves
	/// one transition, in order, starting with the first transition this component builds.
	/// </summary>
	private int delaysForMoodsCurrentIndex = 0;
	[SerializeField]
	[Header("Mood Animations")]
	private SharedDelay[] delaysForMoodsFromBeginning;

	[SerializeField] private GradientByMood[] gradientByMood;

	bool shiftColors = false;
	float startTime;

	Color topColor;
	Color bottomColor;
	Color leftColor;

	Vector3 noiseOffsetValues;
	Sequence masterSequence;

	private int siblingIndex;
	// The colours on screen when an override began; null while no override is shown.
	private Color[] colorsBeforeOverride;

	[System.Serializable]
	public class GradientByMood
	{
		public MoodHandler.Mood mood;
		public Gradient gradient;
	}

	#endregion
	#region MonoBehaviour methods
	void Start()
	{
		MoodManager.I.AddMoodEffect(this);
		// Separate random offsets put the red, green and blue noise on independent Perlin rows, so
		// the three channels drift apart.
		this.noiseOffsetValues = new Vector3(Random.Range(0, 1000), Random.Range(0, 1000), Random.Range(0, 1000));
		if (this.moodImgTop != null)
		{
			this.topColor = this.moodImgTop.color;
		}
		if (this.moodImgBot != null)
		{
			this.bottomColor = this.moodImgBot.color;
		}
		if (this.moodImgLeft != null)
		{
			this.leftColor = this.moodImgLeft.color;
		}
		// The fade to the 'none' mood runs over transitionTimeDefault and already takes the first
		// shared delay entry.
		SetMood(MoodHandler.Mood.none);
	}

	void OnDestroy()
	{
		MoodManager.I.RemoveMoodEffect(this);
	}

	private void Update()
	{
		// The drift holds while an override is shown. Unscaled time keeps it running while
		// Time.timeScale is 0; the clock moves once a frame.
		if (!useWaberGefuddel || colorsBeforeOverride != null) return;
		// startColorShifting resets startTime to 0, so this counts the seconds since drifting
		// began.
		this.startTime = this.startTime + Time.unscaledDeltaTime;

		// shiftColors is set only after a transition has ended; while one is playing, only the
		// always mode drifts.
		if (shiftColors)
		{
			MixStaticColors();
		}
		else if (shiftColorsAlways)
		{
			// Noise is added on top of each frame's current colour, so offsets pile up instead of
			// staying around a fixed base.
			MixCurrentColors();
		}
	}

	/// <summary>
	/// Drifts around the colours recorded by startColorShifting, so the offset never grows past one
	/// noise sample.
	/// </summary>
	private void MixStaticColors()
	{
		if (moodImgTop != null)
		{
			moodImgTop.color = this.MixColorWithNoise(this.topColor);
		}
		if (moodImgBot != null)
		{
			moodImgBot.color = this.MixColorWithNoise(this.bottomColor);
		}
		if (moodImgLeft != null)
		{
			moodImgLeft.color = this.MixColorWithNoise(this.leftColor);
		}
	}

	private void MixCurrentColors()
	{
		if (moodImgTop != null)
		{
			moodImgTop.color = this.MixColorWithNoise(moodImgTop.color);
		}
		if (moodImgBot != null)
		{
			moodImgBot.color = this.MixColorWithNoise(moodImgBot.color);
		}
		if (moodImgLeft != null)
		{
			moodImgLeft.color = this.MixColorWithNoise(moodImgLeft.color);
		}
	}

	private Color MixColorWithNoise(Color targetColor)
	{
		float time = this.startTime * this.colorShiftSpeed;
		float redOffset = Mathf.PerlinNoise(time, this.noiseOffsetValues.x);
		redOffset -= 0.5f;
		// Perlin output of roughly 0..1 minus 0.5 gives about ±0.5, which is then scaled by
		// colorShiftMagnitude/255; a magnitude of 51 gives about ±0.1.
		redOffset *= this.colorShiftMagnitude / 255f;
		float greenOffset = Mathf.PerlinNoise(time, this.noiseOffsetValues.y);
		greenOffset -= 0.5f;
		greenOffset *= this.colorShiftMagnitude / 255f;
		float blueOffset = Mathf.PerlinNoise(time, this.noiseOffsetValues.z);
		blueOffset -= 0.5f;
		blueOffset *= this.colorShiftMagnitude / 255f;
		if (!this.shiftColorsAlways)
		{
			// Ramps the drift in: with timeToFullShifting at 2, only a quarter of the offset
			// applies after 0.5 s, and the full offset applies from 2 s on.
			float shiftStrength = Mathf.Clamp01(this.startTime / this.timeToFullShifting);
			redOffset *= shiftStrength;
			greenOffset *= shiftStrength;
			blueOffset *= shiftStrength;
		}
		return new Color(targetColor.r + redOffset, targetColor.g + greenOffset, targetColor.b + blueOffset, targetColor.a);
	}

	#endregion
	#region Private Methods

	private Sequence CreateGradientSequence(Gradient gradient, float transitionTime)
	{
		return this.CreateDefaultSequence(gradient, transitionTime);
	}

	/// <summary>
	/// Called from the master sequence's OnComplete or OnKill; it stores the colours the transition
	/// reached as the new drift base and restarts the ramp clock.
	/// </summary>
	private void startColorShifting()
	{
		shiftColors = true;
		startTime = 0f;
		if (moodImgTop != null)
		{
			this.topColor = this.moodImgTop.color;
		}
		if (moodImgBot != null)
		{
			this.bottomColor = this.moodImgBot.color;
		}
		if (moodImgLeft != null)
		{
			this.leftColor = this.moodImgLeft.color;
		}
		Debug.Log("starting colorshifting around: " + this.topColor + " " + bottomColor);
	}

	/// <summary>
	/// The first matching entry wins; a mood with no entry gives white on all three images with no
	/// delays.
	/// </summary>
	private Gradient GradientForMood(MoodHandler.Mood mood)
	{
		foreach (GradientByMood _mood in gradientByMood)
		{
			if (mood == _mood.mood)
			{
				return _mood.gradient;
			}
		}
		return Gradient.White;
	}

	/// <summary>
	/// All three tweens start at time 0, and each is shortened by its own delay, so every image
	/// finishes at transitionTime. For example, a transitionTime of 2 and a shared top fraction of
	/// 0.25 give a 0.5 s wait and then a 1.5 s fade. Without a shared entry, the gradient's own
	/// delays are taken as seconds. gradient is a struct copy here, so assigning delays leaves the
	/// configured entry untouched.
	/// </summary>
	Sequence CreateDefaultSequence(Gradient gradient, float transitionTime)
	{
		Sequence sequence = DOTween.Sequence();
		SharedDelay sharedDelay = GetSharedDelay(transitionTime);
		if (sharedDelay != null)
		{
			gradient.delays = sharedDelay;
		}
		if (moodImgTop)
		{
			sequence.Insert(0f, moodImgTop.DOColor(gradient.topColor, transitionTime - gradient.delays.topFadeDelay).SetDelay(gradient.delays.topFadeDelay));
		}
		if (moodImgBot)
		{
			sequence.Insert(0f, moodImgBot.DOColor(gradient.bottomColor, transitionTime - gradient.delays.bottomFadeDelay).SetDelay(gradient.delays.bottomFadeDelay));
		}
		if (moodImgLeft)
		{
			sequence.Insert(0f, moodImgLeft.DOColor(gradient.leftColor, transitionTime - gradient.delays.leftFadeDelay).SetDelay(gradient.delays.leftFadeDelay));
		}
		return sequence;
	}

	/// <summary>
	/// Returns null once every configured entry has been used; otherwise the entry's 0–1 fractions
	/// are multiplied by totalTime to turn them into seconds.
	/// </summary>
	SharedDelay GetSharedDelay(float totalTime)
	{
		if (this.delaysForMoodsCurrentIndex >= this.delaysForMoodsFromBeginning.Length) return null;

		var result = this.delaysForMoodsFromBeginning[this.delaysForMoodsCurrentIndex++];
		result.topFadeDelay *= totalTime;
		result.bottomFadeDelay *= totalTime;
		result.leftFadeDelay *= totalTime;

		return result;
	}



	/// <summary>
	/// Per-image start delays; serialized values are 0–1 fractions of a transition that
	/// GetSharedDelay scales to seconds.
	/// </summary>
	[System.Serializable]
	public class SharedDelay
	{
		[Range(0f, 1f)]
		public float topFadeDelay;
		[Range(0f, 1f)]
		public float bottomFadeDelay;
		[Range(0f, 1f)]
		public float leftFadeDelay;

		public static SharedDelay NoDelay
		{
			get
			{
				SharedDelay result = new SharedDelay();
				result.topFadeDelay = 0f;
				result.bottomFadeDelay = 0f;
				result.leftFadeDelay = 0f;
				return result;
			}
		}

		public override string ToString()
		{
			return string.Format("[SharedDelay: T: {0} - B: {1} - L: {2}]", this.topFadeDelay,
			                     this.bottomFadeDelay,
			                     this.leftFadeDelay);
		}
	}

	#endregion
	#region Public Methods
	/// <summary>
	/// Changes the mood gradient based on the given mood.
	/// </summary>
	/// <param name="mood">Enum with the corresponding mood.</param>
	public void SetMood(MoodHandler.Mood mood)
	{
		if (Debug_Settings.I.showDetailedDebugLogs)
		{
			Debug.Log(("Setting mood: " + mood).Yellow());
		}
		this.SetMoodsOverTime(new List<MoodHandler.Mood>() { mood }, this.transitionTimeDefault);
	}

	public void SetMoodsOverTime(List<MoodHandler.Mood> mood, float totalTime)
	{
		if (Debug_Settings.I.showDetailedDebugLogs)
		{
			foreach (MoodHandler.Mood _mood in mood)
			{
				Debug.Log(_mood);
			}
		}
		// Killing without completing leaves the images where the old tweens stopped, and the new
		// transitions start from there.
		this.masterSequence.Kill(false);
		this.masterSequence = DOTween.Sequence();
		// The total time is split evenly: 2 s over four moods gives 0.5 s per transition, and the
		// transitions are appended so they play one after another.
		float transitionTime = totalTime / mood.Count;
		for (int i = 0; i < mood.Count; i++)
		{
			this.masterSequence.Append(this.CreateGradientSequence(GradientForMood(mood[i]), transitionTime));
		}

		// Without the drift flag the sequence gets no end callbacks, and shiftColors keeps its
		// previous value.
		if (!useWaberGefuddel) return;

		// Killing the old sequence above can fire its OnKill and turn drifting on, so drifting is
		// switched off again until the new sequence ends.
		shiftColors = false;
		this.masterSequence.OnComplete(this.startColorShifting).OnKill(this.startColorShifting);
	}

	public void OverrideMood(MoodHandler.Mood mood)
	{
		masterSequence.Pause();
		// Only the first of several stacked overrides takes the snapshot, so ResetMood returns to
		// the colours from before all of them; missing images are stored as white so the indices
		// stay aligned with the image order.
		if (colorsBeforeOverride == null)
		{
			colorsBeforeOverride = new Image[] { moodImgTop, moodImgBot, moodImgLeft }.Select(img => img != null ? img.color : Color.white).ToArray();
		}
		var gradient = GradientForMood(mood);

		if (moodImgTop != null)
		{
			moodImgTop.color = gradient.topColor;
		}
		if (moodImgBot != null)
		{
			moodImgBot.color = gradient.bottomColor;
		}
		if (moodImgLeft != null)
		{
			moodImgLeft.color = gradient.leftColor;
		}
		// Saves the current place among its siblings and moves to the last slot, which the UI
		// draws on top.
		siblingIndex = GetComponent<RectTransform>().GetSiblingIndex();
		GetComponent<RectTransform>().SetAsLastSibling();
	}

	public void ResetMood()
	{
		// A finished transition was auto-killed and plays no more, so the colours from before the
		// override come back; a paused one resumes from them.
		Image[] images = { moodImgTop, moodImgBot, moodImgLeft };
		for (int i = 0; colorsBeforeOverride != null && i < images.Length; i++)
		{
			if (images[i] != null) images[i].color = colorsBeforeOverride[i];
		}
		colorsBeforeOverride = null;
		masterSequence.Play();
		// Returns to the sibling slot that OverrideMood saved.
		GetComponent<RectTransform>().SetSiblingIndex(siblingIndex);
	}

	#endregion
	#region Structs and Enums

	/// <summary>
	/// Colour set for one mood; when a transition is built, its delays may be replaced by a shared
	/// delay entry.
	/// </summary>
	[System.Serializable]
	public struct Gradient
	{

		public Color topColor;
		public Color bottomColor;
		public Color leftColor;
		public float colorAnimatorSpeedMultiplier;
		public SharedDelay delays;

		public static Gradient White
		{
			get
			{
				return new Gradient() { topColor = Color.white, leftColor = Color.white, bottomColor = Color.white, delays = SharedDelay.NoDelay };
			}
		}
	}

	public struct FadingTimes
	{
		public float totalTime;
		public float topColorFadeDelayPercent;
		public float bottomColorFadeDelayPercent;
		public float leftColorFadeDelayPercent;
	}

	#endregion
}
