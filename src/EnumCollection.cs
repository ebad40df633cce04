/// <summary>
/// Holds two plain enums with explicit integer values, one listing settings entries and one listing
/// subscription topics.
/// </summary>
public class EnumCollection
{
	public enum SettingsType
	{
		GameCenter = 0,
		GooglePlus = 1,
		Invite = 2,
		CloudSave = 3,
		Music = 4,
		RestorePurchases = 5,
		ControlSettings = 6,
		Information = 7,
		SendMessage = 8
	}

	public enum SubscribedTopic
	{
		Under_13 = 0,
		Equal_Or_Greater_Than_13 = 1,
		Payers = 2,
		Non_Payers = 3,
		App_Version = 4
	}
}
