using UnityEngine;

/// <summary>
/// Asks the player to rate the app when an EventTrigger condition fires; rating stops the prompt.
/// </summary>
public class RateApp
{
	private static RateApp s_instance;
	public static RateApp instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new RateApp();
			}
			return s_instance;
		}
	}

	string appID;

	public void SetAppID(string id)
	{
		appID = id;
	}

	/// <summary>
	/// The prompt shows when eventName has occurred times times (every times times if repeated).
	/// The counter is saved, so it carries across launches.
	/// </summary>
	public void SetPromptCondition(string eventName, int times, bool repeated)
	{
		EventTrigger.instance.SetTriggerCondition(eventName, times, repeated, true, () =>
		{
			string[] buttons = { Lang.instance.q("Rate now"), Lang.instance.q("Later") };
			NativeBridge.instance.ShowAlert(Lang.instance.q("Rate this game"), Lang.instance.q("If you enjoy playing, please take a moment to rate it."), buttons, (index) =>
			{
				// Button 0 is "Rate now".
				if (index == 0)
				{
					Rate();
					EventTrigger.instance.StopTrigger(eventName);
				}
			});
		});
	}

	public void Rate()
	{
		NativeBridge.instance.RateApp(appID);
	}
}
