namespace Assets.Script.JalnoVik
{
	/// <summary>
	/// Event names, reply keys and reward names shared by the menus, as constants. The two button
	/// event names are the ones the daily login buttons are given in the scene.
	/// </summary>
	public static class StringValues
	{
		public const string kDailyLoginBoxButtonEvent = "DailyLoginBoxButtonEvent";

		public const string kDailyLoginButtonEvent = "DailyLoginButtonEvent";

		public const string kActivateMainMenuInput = "ActivateMainMenuInput";

		public const string kHeaderEvent = "HeaderEvent";

		public const string kReset = "Reset";

		public static class Components
		{
			public const string kResult = "Result";
		}

		public static class Rewards
		{
			public const string kItem = "Item";

			public const string kResources = "Resources";
		}

		public static class ResourceTypes
		{
			public const string kDiamond = "Diamond";

			public const string kMoney = "Money";
		}

		public static class PopupEvents
		{
			public const string kShowPopupEvent = "ShowPopupEvent";
		}
	}
}
