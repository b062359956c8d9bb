/*
 * Persists one set of auto-login credentials (email, password and social network) in Unity
 * PlayerPrefs under three fixed keys. Set writes all three and SetPassword replaces only the
 * password. Get reports them only when all three keys exist, and Clear removes them.
 */
using briraTix.Login;
using UnityEngine;

public static class AutoLoginData
{
	public static string LastEmailUsed
	{
		get
		{
			if (!PlayerPrefs.HasKey("AutoLoginEmail"))
			{
				return string.Empty;
			}
			return PlayerPrefs.GetString("AutoLoginEmail");
		}
	}

	public static void Clear()
	{
		PlayerPrefs.DeleteKey("AutoLoginPassword");
		PlayerPrefs.DeleteKey("AutoLoginEmail");
		PlayerPrefs.DeleteKey("AutoLoginNetwork");
	}

	public static bool Get(out string email, out string password, out SocialNetwork socialNetwork)
	{
		// Any one missing key means no usable login, so a leftover email without a network or
		// password still makes Get return false.
		if (!PlayerPrefs.HasKey("AutoLoginEmail") || !PlayerPrefs.HasKey("AutoLoginNetwork") || !PlayerPrefs.HasKey("AutoLoginPassword"))
		{
			email = null;
			socialNetwork = SocialNetwork.NONE;
			password = null;
			return false;
		}
		email = PlayerPrefs.GetString("AutoLoginEmail");
		// The network is stored as its int value, so reordering SocialNetwork members would change
		// what earlier saves map to.
		socialNetwork = (SocialNetwork)PlayerPrefs.GetInt("AutoLoginNetwork");
		password = PlayerPrefs.GetString("AutoLoginPassword");
		return true;
	}

	public static void Set(string email, string password, SocialNetwork socialNetwork)
	{
		Debug.Log("SET: " + email + " " + socialNetwork);
		PlayerPrefs.SetString("AutoLoginEmail", email);
		PlayerPrefs.SetInt("AutoLoginNetwork", (int)socialNetwork);
		PlayerPrefs.SetString("AutoLoginPassword", password);
	}

	public static void SetPassword(string password)
	{
		Debug.Log("SET: password");
		PlayerPrefs.SetString("AutoLoginPassword", password);
	}

	private const string EmailKey = "AutoLoginEmail";

	private const string NetworkKey = "AutoLoginNetwork";

	private const string PasswordKey = "AutoLoginPassword";
}
