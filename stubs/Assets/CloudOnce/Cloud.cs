// Stand-in for CloudOnce (cloud save sign-in service): no cloud service here, so the player is never signed in; cloud variables are kept in memory and nothing is sent or received.
using System;

namespace CloudOnce
{
	public static class Cloud
	{
		public static event Action<string[]> OnNewCloudValues;
		public static event Action<bool> OnSignedInChanged;

		public static bool IsSignedIn { get { return false; } }

		public static class Storage
		{
			// not signed in: nothing to upload
			public static void Save() {
			}

			// not signed in: no cloud values arrive (OnNewCloudValues is not raised)
			public static void Load() {
			}
		}
	}

	public static class CloudVariables
	{
		public static string PlayerMoney = string.Empty;
		public static string vehicles = string.Empty;
		public static string implements = string.Empty;
		public static string RoundBalesHay = string.Empty;
		public static string RoundBalesStraw = string.Empty;
		public static string SquareBalesHay = string.Empty;
		public static string SquareBalesStraw = string.Empty;
		public static string SmallLogs = string.Empty;
		public static string MediumLogs = string.Empty;
		public static string LargeLogs = string.Empty;
		public static string WoodsOneLogTrees = string.Empty;
		public static string WoodsTwoLogTrees = string.Empty;
		public static string grain_platform = string.Empty;
		public static string feedlot = string.Empty;
		public static string dairyfarm = string.Empty;
		public static string hogbarns = string.Empty;
		public static string pastures = string.Empty;
		public static string weather = string.Empty;
		public static string FieldsOwned = string.Empty;
	}
}
