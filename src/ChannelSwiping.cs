/*
 * Slides the chat panel between the main and military channel positions, following a finger drag
 * or tweening when a swipe or tap ends. It forwards drag progress and switch start and end to
 * ChannelSwitchManager and a LerpMover, plays switch sounds, and reports analytics when leaving
 * the main channel. It also listens to NewMessageManager and pulses an indicator when a message
 * arrives for the channel not on screen. Every switch clears that pulse.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using WKSoundManagement;

public class ChannelSwiping : WonderSingleton<ChannelSwiping> {

	[HideInInspector]
	public bool onMainChannel = true;

	[SerializeField]
	private float channelSwitchSpeed = 0.3f;

	[SerializeField]
	private Image newMsgIndicator;

	private RectTransform tr;

	[SerializeField]
	private LerpMover lerpMover;
	/// <summary>
	/// Captured in AwakeSingleton from the starting anchored position, so the panel must sit at the
	/// main channel when it wakes.
	/// </summary>
	private Vector2 mainChannelPos;
	private Vector2 militaryChannelPos;
	private TweenerCore<Vector2, Vector2, VectorOptions> currentTween;
	/// <summary>
	/// True from SwitchChannel until the tween completes; UpdateChannelDrag ignores drags
	/// meanwhile.
	/// </summary>
	private bool switching = false;
	private bool unreadMsg_Hanna;
	private bool unreadMsg_Military;
	private bool pulseStarted;
	private bool newMessage;
	private Sequence pulseSequence;

	protected override void AwakeSingleton () {
		base.AwakeSingleton ();
		tr = GetComponent<RectTransform> ();
		mainChannelPos = tr.anchoredPosition;
		CanvasScaler _screen = GetComponentInParent<CanvasScaler> ();

		// The military position is the main position shifted left by
		// Ralrenix.Toolbox.ScreenEdgeAlpha for this canvas.
		militaryChannelPos = tr.anchoredPosition - new Vector2 (Ralrenix.Toolbox.ScreenEdgeAlpha (_screen), 0);

		NewMessageManager.I.onNewMessage += NewMessage;
		newMsgIndicator.DOFade (0, 0);
	}

	private void OnDestroy () {
		NewMessageManager.I.onNewMessage -= NewMessage;
		newMsgIndicator.transform.DOKill ();
		if (pulseSequence != null) {
			pulseSequence.Kill ();
		}
		pulseSequence = null;
	}

	public void Click_ChangeChannel () {
		// From main, 0.21 < 0.2 is false, so the panel goes to military. From military, -0.21 <
		// -0.2 is true, so it returns to main.
		SwitchChannel (onMainChannel ? 0.21f : -0.21f);
	}

	public void UpdateChannelDrag(float alpha) {
		if (switching)
			return;

		// Alpha 0 places the panel at the military position and 1 at the main position;
		// Vector2.Lerp clamps alpha to 0..1.
		tr.anchoredPosition = Vector2.Lerp (militaryChannelPos, mainChannelPos, alpha);
		ChannelSwitchManager.I.UpdateSwitching (alpha);
		lerpMover.UpdateDrag (alpha);
	}

	public void SwitchChannel (float dragAlpha) {
		// From main, a dragAlpha of 0.2 or more moves to military. From military, only values
		// below -0.2 return to main, so smaller drags keep the current channel.
		bool mainChannel = onMainChannel ? dragAlpha < 0.2f : dragAlpha < -0.2f;
		if (onMainChannel && mainChannel != onMainChannel) {
			AppAnalytics.OpenedMilitaryChannel ();
		}
		SwitchChannel (mainChannel);
	}

	public void SwitchChannel (bool mainChannel) {
		switching = true;
		if (onMainChannel != mainChannel) { // WE ARE SWITCHING. PLAY DA SOUND!
			ChannelSwitchManager.I.StartedSwitching ();
			if (onMainChannel) {
				Sound_Manager.I.PlaySound (ChannelSwitch.ToMilitary);
			}
			else {
				Sound_Manager.I.PlaySound (ChannelSwitch.ToMain);
			}
		}
		onMainChannel = mainChannel;

		// Killing the running tween first keeps two tweens from driving anchoredPosition at once.
		if (currentTween != null) {
			currentTween.Kill ();
		}

		currentTween = DOTween.To (() => tr.anchoredPosition, x => tr.anchoredPosition = x, mainChannel ? mainChannelPos : militaryChannelPos, channelSwitchSpeed).SetEase (Ease.OutQuart);
		currentTween.OnComplete (() => {
			switching = false;
		});

		// Reported at once, before the tween finishes, with 1 for main and 0 for military, on the
		// same scale as the UpdateChannelDrag alpha.
		ChannelSwitchManager.I.FinishedSwitching (onMainChannel ? 1 : 0);
		lerpMover.MoveTo (onMainChannel, 0.5f);
		// The assignment clears pulseStarted and newMessage and passes false, so the coroutine
		// rewinds any running pulse.
		StartCoroutine (TogglePulseAnimation (pulseStarted = newMessage = false));
	}

	public void NewMessage (string identifier) {
		// The flag builds up with |= and stays set until a switch clears it. A message counts only
		// when it belongs to the channel not on screen.
		newMessage |= identifier.Equals (ChannelNames.IDENT_CHANNEL_HANNA) && !onMainChannel;
		newMessage |= identifier.Equals (ChannelNames.IDENT_CHANNEL_MILITARY) && onMainChannel;

		if (newMessage) {
			StartCoroutine (TogglePulseAnimation (true));
		}
	}

	IEnumerator TogglePulseAnimation (bool _enable) {
		if (!_enable) {
			if (pulseSequence != null && pulseSequence.IsPlaying ()) {
				pulseSequence.Rewind ();
				newMsgIndicator.transform.DOKill (complete: true);
			}
			pulseStarted = false;
			yield break;
		}

		// Keeps a second punch-scale loop from stacking on one that is already running.
		if (pulseStarted) {
			yield break;
		}
		pulseStarted = true;
		newMsgIndicator.DOFade (0, 0);
		yield return new WaitForSeconds (0.1f);
		float _duration = 0.35f;
		float _pause = 0.4f;

		Sound_Manager.I.PlaySound (ChannelSwitch.NewMessages);

		newMsgIndicator.transform.DOPunchScale (new Vector3 (0.05f, 0.05f), _duration, 0, 1).SetDelay (_pause).SetLoops (-1, LoopType.Yoyo);

		// A sequence built earlier is restarted instead of being rebuilt.
		if (pulseSequence != null) {
			pulseSequence.Restart ();
			yield break;
		}

		// Each yoyo half takes 0.175 s, and four loops fade in and out twice in about 0.7 s. The
		// sequence then adds a 0.4 s pause and repeats forever.
		Tweener fadeIn = newMsgIndicator.DOFade (1, _duration / 2).SetLoops (4, LoopType.Yoyo).SetEase (Ease.InOutCirc);

		pulseSequence = DOTween.Sequence ();
		pulseSequence.Append (fadeIn).AppendInterval (_pause).SetLoops (-1);
		pulseSequence.Play ();

	}
}
