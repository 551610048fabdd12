/// <summary>
/// The values set for a build (ad and social network ids). This build sets none, so every value
/// is empty.
/// </summary>
public class lwBuildSettings
{
	public static string GetVariableValue(string sName)
	{
		return string.Empty;
	}

	public static string GetFacebookId()
	{
		return GetVariableValue("FACEBOOK_ID");
	}
}
