/*
 * Shows the VoxelBusters native rate-this-app prompt with localized texts. TryRate fills the
 * plugin settings and button names from GeneralTranslationHolder before asking for a review.
 * RateNow triggers the rate action directly without touching the texts. Init fetches the
 * Text_Localized lookups once and caches them in static fields, while their text is read anew on
 * each TryRate.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class RateApp
{
	private const string PLACEHOLDER = "%@";

	private const string RateApp_Title = "RateApp_Title";
	private const string RateApp_Message = "RateApp_Message";
	private const string RateApp_RateButton = "RateApp_RateButton";
	private const string RateApp_DelayButton = "RateApp_DelayButton";
	private const string RateApp_CancelButton = "RateApp_CancelButton";

	private const string App_Name = "App_Name";

	static bool init = false;

	static Text_Localized titleText;
	static Text_Localized messageText;
	static Text_Localized rateButtonText;
	static Text_Localized remindLaterButtonText;
	static Text_Localized dontAskButtonText;
	static Text_Localized appName;

	static RateMyApp.Settings settings;

	public static void RateNow ()
	{
		NPBinding.Utility.RateMyApp.OnPressingRateMyApp();
	}

	public static void TryRate ()
	{
		SetRateDialogueForLanguage ();
		NPBinding.Utility.RateMyApp.AskForReview ();
	}

	private static void SetRateDialogueForLanguage ()
	{
		Init ();
		// Button names are passed in the order rate, remind later, don't ask, matching the
		// settings fields set below.
		string[] texts = new string[3];

		settings.Title = titleText.GetText ();

		settings.Message = SetAppName (messageText.GetText ());
		settings.RateItButtonText = SetAppName (rateButtonText.GetText ());
		texts[0] = settings.RateItButtonText;

		settings.RemindMeLaterButtonText = remindLaterButtonText.GetText ();
		texts[1] = settings.RemindMeLaterButtonText;

		settings.DontAskButtonText = dontAskButtonText.GetText ();
		texts[2] =settings.DontAskButtonText;
		NPBinding.Utility.RateMyApp.SetButtonNames (texts);
	}

	private static void Init ()
	{
		if (init)
			return;
		// Set before the lookups, so the translation holder is queried only on the first call.
		init = true;
		settings = NPBinding.Utility.RateMyApp.RateMyAppSettings;
		titleText = GeneralTranslationHolder.I.GetText (RateApp_Title);
		messageText = GeneralTranslationHolder.I.GetText (RateApp_Message);
		rateButtonText = GeneralTranslationHolder.I.GetText (RateApp_RateButton);
		remindLaterButtonText = GeneralTranslationHolder.I.GetText (RateApp_DelayButton);
		dontAskButtonText = GeneralTranslationHolder.I.GetText (RateApp_CancelButton);
		appName = GeneralTranslationHolder.I.GetText (App_Name);
	}

	private static string SetAppName (string text)
	{
		// Every %@ is replaced, so "Rate %@" becomes "Rate " followed by the app name text.
		return text.Replace (PLACEHOLDER, appName.GetText () );
	}
}
