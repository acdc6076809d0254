/*
 * Drives a bar-style voice visualizer in which the first child of each child is a bar whose height
 * and colour follow a value from 0 to 1. Update sums short-lived waves, each rising to a peak and
 * then fading, plus random noise, across the bars' relative positions, and spawns new random waves
 * on a timer taken from the current style's setup. Nothing moves until AnimateFadeIn has swept the
 * bars once. Clicking shows a status text with typed messages and shrinking dots for a few
 * seconds. Init registers the effect for a channel with IncomingMessageEffectManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WKSoundManagement;

public class VoiceVisualizerEffect : MonoBehaviour, I_IncomingMessageEffect
{
	private class Wave
	{
		public float existingTime;
		public float intensity;
		public float reach;
		public float centerBarPos;
		public float peakTime;
		public float fallOffTime;

		/// <summary>
		/// Calculates the amount of influence a wave has based depending on it's age.
		/// </summary>
		/// <returns>wave info.</returns>
		/// <param name="targetAlpha">bar position of the current visualizer bar.</param>
		public float GetWaveInfo(float targetAlpha)
		{
			// A wave past its peak time plus fall-off time adds nothing.
			if (this.existingTime > this.peakTime + this.fallOffTime)
			{
				return 0f;
			}

			// waveAge rises linearly from 0 to 1 up to peakTime, then falls from 1 to 0 over
			// fallOffTime; at half the peak time it is 0.5.
			float waveAge = 0f;
			if (this.existingTime < this.peakTime)
			{
				waveAge = this.existingTime / this.peakTime;
			}
			else
			{
				waveAge = 1f - ((this.existingTime - this.peakTime) / this.fallOffTime);
			}

			// The contribution is intensity minus the squared distance, measured in units of twice
			// the reach, times waveAge. Example: intensity 0.9, reach 0.2, centre 0.65 and a bar
			// at 0.85 give (0.2/0.4)² = 0.25, so 0.65 at full age; negative results become 0.
			float deltaToCenter = targetAlpha - this.centerBarPos;
			deltaToCenter /= this.reach * 2;
			deltaToCenter *= deltaToCenter;
			deltaToCenter = this.intensity - deltaToCenter;
			deltaToCenter *= waveAge;

			if (deltaToCenter < 0)
			{
				return 0f;
			}
			return deltaToCenter;
		}

		/// <summary>
		/// Updates the existing time and fades wave away.
		/// </summary>
		/// <returns><c>true</c>, if ready for removal, <c>false</c> otherwise.</returns>
		/// <param name="deltaTime">Delta time.</param>
		public bool UpdateTime(float deltaTime)
		{
			this.existingTime += deltaTime;
			// Returns true once the wave is past its fall-off and adds nothing more, so the caller
			// can drop it.
			return this.existingTime > this.peakTime + this.fallOffTime;
		}
	}
	/// <summary>
	/// Random ranges for new waves; a setup whose maxTimeBetweenMessages is 0 or less never spawns
	/// waves.
	/// </summary>
	[Serializable]
	private class WaveSetup
	{
		public float minTimeBetweenMessages;
		public float maxTimeBetweenMessages;
		public float minIntensity;
		public float maxIntensity = 1f;
		public float minReach;
		public float maxReach = 1f;
		public float minPeakTime;
		public float maxPeakTime = 1f;
		public float minFallOffTime;
		public float maxFallOffTime = 1f;
		public float noise;
	}

	#region Fields and properties

	//set up by hosts feature
	private string channelIdentifier;

	[SerializeField] private WaveSetup baseSetup;
	[SerializeField] private WaveSetup silence;
	[SerializeField] private Color minColor;
	[SerializeField] private Color maxColor;

	[SerializeField] private Text statusText;
	[SerializeField] private CanvasGroup cgText;
	[SerializeField] private Text dotsText;

	private WaveSetup currentSetup;

	private RectTransform[] allBars;
	private Image[] allBarImages;

	private float height;
	[SerializeField]
	private float minBarHeight;

	private bool fadedIn = false;

	private MessageEffectStyles currentStyle;
	private float untilNextWave;
	private bool fadingIn = false;
	private List<Wave> allWaves = new List<Wave>();

	#endregion
	#region Visualizer Methods
	private void Awake()
	{
		height = this.GetComponent<RectTransform>().rect.height;
		// Bars are first set to alpha 0 with a minimum height of 0, so they start fully shrunk;
		// the configured minimum applies only afterwards.
		float savedMinBarHeight = this.minBarHeight;
		this.minBarHeight = 0f;
		allBars = new RectTransform[transform.childCount];
		allBarImages = new Image[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			allBars[i] = transform.GetChild(i).GetChild(0).GetComponent<RectTransform>();
			allBarImages[i] = allBars[i].GetComponent<Image>();
			this.UpdateBar(i, 0f);
		}
		this.minBarHeight = savedMinBarHeight;
		currentSetup = silence;
		cgText.DOFade(0, 0);
	}

	public void Init(string channelIdentifier)
	{
		this.channelIdentifier = channelIdentifier;
		IncomingMessageEffectManager.I.AddNewEffectObject(this, channelIdentifier);
	}

	private void OnDestroy()
	{
		IncomingMessageEffectManager.I.RemoveEffectObject(this.channelIdentifier);
	}

	private void Update()
	{
		if (!this.fadedIn)
		{
			return;
		}
		this.untilNextWave = this.untilNextWave - Time.deltaTime;
		// untilNextWave keeps counting below zero while waves cannot spawn, so switching to a
		// spawning setup adds a wave on the next frame.
		if (this.untilNextWave <= 0f && this.currentSetup.maxTimeBetweenMessages > 0f)
		{
			this.CreateWave(this.currentSetup);
			this.untilNextWave = UnityEngine.Random.Range(this.currentSetup.minTimeBetweenMessages, this.currentSetup.maxTimeBetweenMessages);
		}
		for (int i = 0; i < this.allBars.Length; i++)
		{
			// Every frame, each bar gets a fresh random offset within ±noise/2.
			float barAlpha = UnityEngine.Random.Range(-this.currentSetup.noise, this.currentSetup.noise) / 2f;
			foreach (Wave current in this.allWaves)
			{
				// Bar positions run from 0 at the first bar to 1 at the last, the same scale as
				// wave centres.
				barAlpha += current.GetWaveInfo((float)i / (this.allBars.Length - 1));
			}
			this.UpdateBar(i, barAlpha);
		}
		// Iterating backwards keeps the indices valid while items are removed.
		for (int j = this.allWaves.Count - 1; j >= 0; j--)
		{
			if (this.allWaves[j].UpdateTime(Time.deltaTime))
			{
				this.allWaves.RemoveAt(j);
			}
		}
	}

	/// <summary>
	/// Styles other than these two keep the current wave setup but still change the text ChangeText
	/// chooses.
	/// </summary>
	public void ChangeStyle(MessageEffectStyles newType)
	{
		switch (newType)
		{
		case MessageEffectStyles.baseMessage:
			this.currentSetup = this.baseSetup;
			break;
		case MessageEffectStyles.silence:
			this.currentSetup = this.silence;
			break;
		}
		this.currentStyle = newType;
	}

	public void AnimateFadeIn()
	{
		if (this.fadedIn)
		{
			return;
		}
		if (this.fadingIn)
		{
			return;
		}
		this.fadingIn = true;
		this.StartCoroutine(this.AnimateFadeInCo());
	}

	private IEnumerator AnimateFadeInCo()
	{
		// Peak height rises toward the middle: with 10 bars, middle is 5, so bar 0 peaks at 0, bar
		// 5 at 1 and bar 9 at 0.2. Bars start 0.05 s apart.
		float middle = this.allBars.Length / 2f;
		for (int i = 0; i < this.allBars.Length; i++)
		{
			this.StartCoroutine(this.AnimateSingleBarCo(i, (middle - Mathf.Abs(i - middle)) / middle));
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(-0.1f);
		// Update draws waves only from this point, so the visualizer reacts only after a fade-in
		// has finished.
		this.fadedIn = true;
		this.fadingIn = false;
	}

	private IEnumerator AnimateSingleBarCo(int index, float maxAlpha)
	{
		// Each bar rises to its peak over 0.2 s and then falls back to 0 over 0.2 s.
		DOTween.To((float x) =>
		{
			this.UpdateBar(index, x);
		}, 0f, maxAlpha, 0.2f);
		yield return new WaitForSeconds(0.2f);
		DOTween.To((float x) =>
		{
			this.UpdateBar(index, x);
		}, maxAlpha, 0f, 0.2f);
	}

	private void UpdateBar(int index, float alpha)
	{
		// Alpha 0 shrinks the bar by height minus minBarHeight and alpha 1 not at all; Lerp clamps
		// values outside 0..1.
		float shrink = Mathf.Lerp(this.height - this.minBarHeight, 0f, alpha);
		this.allBars[index].sizeDelta = new Vector2(0f, -shrink);
		// The colour already reaches maxColor at alpha 0.625, since 0.625 × 1.6 = 1 and Color.Lerp
		// clamps.
		this.allBarImages[index].color = Color.Lerp(this.minColor, this.maxColor, alpha * 1.6f);
	}

	private void CreateWave(WaveSetup setup)
	{
		float centerBarPos = UnityEngine.Random.Range(0f, 1f);
		// Waves near the edges are weaker: a centre of 0.5 keeps full intensity, 0.25 keeps half,
		// and 0 or 1 keeps none.
		float closenessToMiddle = 1f - Mathf.Abs((centerBarPos - 0.5f) * 2f);
		Wave item = new Wave
		{
			intensity = UnityEngine.Random.Range(setup.minIntensity, setup.maxIntensity) * closenessToMiddle,
			reach = UnityEngine.Random.Range(setup.minReach, setup.maxReach),
			centerBarPos = centerBarPos,
			peakTime = UnityEngine.Random.Range(setup.minPeakTime, setup.maxPeakTime),
			fallOffTime = UnityEngine.Random.Range(setup.minFallOffTime, setup.maxFallOffTime)
		};
		this.allWaves.Add(item);
	}

	/// <summary>
	/// Plays a fixed burst of four overlapping waves spread over about 0.2 s.
	/// </summary>
	private IEnumerator AnimateHelloCo()
	{
		allWaves.Add(new Wave()
		{
			intensity = 0.9f,
			reach = 0.2f,
			centerBarPos = 0.65f,
			peakTime = 0.07f,
			fallOffTime = 0.4f
		});
		yield return new WaitForSeconds(0.1f);
		allWaves.Add(new Wave()
		{
			intensity = 0.3f,
			reach = 0.1f,
			centerBarPos = 0.3f,
			peakTime = 0.05f,
			fallOffTime = 0.2f
		});
		yield return new WaitForSeconds(0.05f);
		allWaves.Add(new Wave()
		{
			intensity = 0.4f,
			reach = 0.1f,
			centerBarPos = 0.7f,
			peakTime = 0.05f,
			fallOffTime = 0.5f
		});
		yield return new WaitForSeconds(0.05f);
		allWaves.Add(new Wave()
		{
			intensity = 0.2f,
			reach = 0.3f,
			centerBarPos = 0.63f,
			peakTime = 0.1f,
			fallOffTime = 0.3f

		});		
	}

	public void TriggerSpecialAnimation(string anim)
	{
		// Any other animation name is ignored.
		if (anim == "hello_message")
		{
			this.StartCoroutine(this.AnimateHelloCo());
		}
	}

	#endregion
	#region Click
	private Coroutine coDots;
	private Coroutine coText;
	public void Click()
	{
		AppAnalytics.ClickedVoiceTranscriptor();

		// Stops the runs from an earlier click, so only one text and dots animation is active at a
		// time.
		if (coDots != null)
		{
			StopCoroutine(coDots);
			coDots = null;
		}
		if (coText != null)
		{
			StopCoroutine(coText);
			coText = null;
		}

		statusText.text = " ";
		cgText.DOKill();

		// After a 0.2 s fade-in, the text and dots animate; the group then fades out over 0.5 s
		// after a 4 s delay, clears the text and stops both coroutines.
		cgText.DOFade(1, 0.2f).OnComplete(() =>
		{
			coDots = StartCoroutine(AnimateDots(dotsText, 4));
			coText = StartCoroutine(ChangeText(statusText));
			cgText.DOFade(0, 0.5f).SetDelay(4).SetEase(Ease.InOutQuint).OnComplete(() =>
			{
				statusText.text = " ";
				StopCoroutine(coText);
				StopCoroutine(coDots);
			});
		});
	}

	private IEnumerator ChangeText(Text _component)
	{ 
		string txt = null;
		// Checks the style every 0.1 s for 20 passes (about 2 s); a message is typed with a beep
		// only when it differs from the last one, so a style change partway through types the new
		// message.
		for (int i = 0; i < 20; i++)
		{
			var newText = "";
			if (currentStyle == MessageEffectStyles.baseMessage)
			{
				newText = GeneralTranslationHolder.I.GetText("Info_Transcriptor_Idle").GetText();
			}
			else
			{
				newText = GeneralTranslationHolder.I.GetText("Info_Transcriptor_processing").GetText();
			}

			if (newText == txt)
			{
				yield return new WaitForSeconds(0.1f);
				continue;
			}
			txt = newText;
			Sound_Manager.I.PlaySound(WKSoundManagement.Beeps.fx_writing_01);
			_component.DOText(newText, 0.3f).SetDelay(0);
			yield return new WaitForSeconds(0.1f);
		}

		yield return null;
	}

	private IEnumerator AnimateDots(Text _component, float _duration)
	{
		string _curText = null;
		float _t = 0;
		while (true)
		{
			// Runs for _duration seconds of frame time.
			_t += Time.deltaTime;
			if (_t > _duration)
				break;
			// An empty text is refilled with three dots after a quick fade; otherwise one
			// character is removed per step, so the dots shrink and refill in a loop.
			if (_component.text.Length == 0)
			{
				_component.DOFade(0, 0.01f).OnComplete(() =>
				{
					_component.text = "...";
					_component.DOFade(1, 0.5f);
				});
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				_curText = _component.text.Substring(0, _component.text.Length - 1);
				_component.DOText(_curText, 0.0075f, false);
			}

			yield return new WaitForSeconds(0.0065f);
		}
		yield return null;
	}
	#endregion
}
