/// <summary>
/// Resolves per-environment settings from private tables keyed by currentEnvironment: database
/// version, site and API base addresses, and the analytics and test-ad switches. currentEnvironment
/// is fixed to Production, so every lookup currently takes the Production branch. The two URL
/// properties first defer to an override read from the process environment, and that override also
/// moves the host used for connectivity checks. An environment value with no matching case falls
/// back to an empty string or false.
/// </summary>
public static class EnvironmentVariables
{
	public static EnvironmentType currentEnvironment
	{
		get
		{
			// This return value is the single switch that moves every property below to another
			// environment's values.
			return EnvironmentType.Production;
		}
	}

	public static string DbVersion
	{
		get
		{
			switch (EnvironmentVariables.currentEnvironment)
			{
			case EnvironmentType.Production:
				return EnvironmentVariables.Production_DbVersion;
			case EnvironmentType.Test:
				return EnvironmentVariables.Test_DbVersion;
			case EnvironmentType.RC:
				return EnvironmentVariables.RC_DbVersion;
			case EnvironmentType.PS:
				return EnvironmentVariables.PS_DbVersion;
			case EnvironmentType.Development:
				return EnvironmentVariables.Development_DbVersion;
			default:
				// Reached only for an EnvironmentType value not listed above, in which case
				// callers get an empty version string.
				return "";
			}
		}
	}

	public static string URLbaseSite
	{
		get
		{
			if (EnvironmentVariables.Server != null)
			{
				return EnvironmentVariables.Server;
			}
			switch (EnvironmentVariables.currentEnvironment)
			{
			case EnvironmentType.Production:
				return EnvironmentVariables.Production_URLBaseSite;
			case EnvironmentType.Test:
				return EnvironmentVariables.Test_URLBaseSite;
			case EnvironmentType.RC:
				return EnvironmentVariables.RC_URLBaseSite;
			case EnvironmentType.PS:
				return EnvironmentVariables.PS_URLBaseSite;
			case EnvironmentType.Development:
				return EnvironmentVariables.Development_URLBaseSite;
			default:
				return "";
			}
		}
	}

	public static string URLBase
	{
		get
		{
			// This is the same override as in URLbaseSite, and FacebookConnector builds its auth
			// endpoint from this property, so that endpoint moves with it.
			if (EnvironmentVariables.Server != null)
			{
				return EnvironmentVariables.Server;
			}
			switch (EnvironmentVariables.currentEnvironment)
			{
			case EnvironmentType.Production:
				return EnvironmentVariables.Production_URLBase;
			case EnvironmentType.Test:
				return EnvironmentVariables.Test_URLBase;
			case EnvironmentType.RC:
				return EnvironmentVariables.RC_URLBase;
			case EnvironmentType.PS:
				return EnvironmentVariables.PS_URLBase;
			case EnvironmentType.Development:
				return EnvironmentVariables.Development_URLBase;
			default:
				return "";
			}
		}
	}

	/// <summary>
	/// The host whose name lookup tells whether the device is online: the server's when BRIRATIX_SERVER is set.
	/// </summary>
	public static string ConnectivityHost
	{
		get
		{
			return EnvironmentVariables.Server != null ? new System.Uri(EnvironmentVariables.Server).Host : "www.google.com";
		}
	}

	/// <summary>
	/// The server named by the BRIRATIX_SERVER setting (e.g. http://127.0.0.1:5055), null when it is not set.
	/// </summary>
	private static string Server
	{
		get
		{
			// The variable is read again on every access rather than cached, so a change during
			// the run affects all later lookups.
			string server = System.Environment.GetEnvironmentVariable("BRIRATIX_SERVER");
			return string.IsNullOrEmpty(server) ? null : server.TrimEnd('/');
		}
	}

	public static bool UseAnalytics
	{
		get
		{
			switch (EnvironmentVariables.currentEnvironment)
			{
			case EnvironmentType.Production:
				// Only Production turns analytics on; every other environment has it off.
				return EnvironmentVariables.Production_UseAnalytics;
			case EnvironmentType.Test:
				return EnvironmentVariables.Test_UseAnalytics;
			case EnvironmentType.RC:
				return EnvironmentVariables.RC_UseAnalytics;
			case EnvironmentType.PS:
				return EnvironmentVariables.PS_UseAnalytics;
			case EnvironmentType.Development:
				return EnvironmentVariables.Development_UseAnalytics;
			default:
				return false;
			}
		}
	}

	public static bool UseTestAds
	{
		get
		{
			switch (EnvironmentVariables.currentEnvironment)
			{
			case EnvironmentType.Production:
				// Test ads are the inverse pattern: off in Production and PS, on in Test, RC and
				// Development.
				return EnvironmentVariables.Production_UseTestAds;
			case EnvironmentType.Test:
				return EnvironmentVariables.Test_UseTestAds;
			case EnvironmentType.RC:
				return EnvironmentVariables.RC_UseTestAds;
			case EnvironmentType.PS:
				return EnvironmentVariables.PS_UseTestAds;
			case EnvironmentType.Development:
				return EnvironmentVariables.Development_UseTestAds;
			default:
				return false;
			}
		}
	}

	/// <summary>
	/// All five environments share the same database version.
	/// </summary>
	private static readonly string Production_DbVersion = "3.5";

	private static readonly string Test_DbVersion = "3.5";

	private static readonly string RC_DbVersion = "3.5";

	private static readonly string PS_DbVersion = "3.5";

	private static readonly string Development_DbVersion = "3.5";

	private static readonly string Production_URLBaseSite = "https://site.example";

	private static readonly string PS_URLBaseSite = "https://ps.site.example";

	private static readonly string Test_URLBaseSite = "https://test.site.example";

	private static readonly string RC_URLBaseSite = "https://rc.site.example";

	private static readonly string Development_URLBaseSite = "https://dev.site.example";

	private static readonly string Production_URLBase = "https://api.site.example";

	private static readonly string PS_URLBase = "https://api.ps.site.example";

	private static readonly string Test_URLBase = "https://api.test.site.example";

	private static readonly string RC_URLBase = "https://api.rc.site.example";

	private static readonly string Development_URLBase = "https://api.dev.site.example";

	private static readonly bool Production_UseAnalytics = true;

	private static readonly bool PS_UseAnalytics = false;

	private static readonly bool Test_UseAnalytics = false;

	private static readonly bool RC_UseAnalytics = false;

	private static readonly bool Development_UseAnalytics = false;

	private static readonly bool Production_UseTestAds = false;

	private static readonly bool PS_UseTestAds = false;

	private static readonly bool Test_UseTestAds = true;

	private static readonly bool RC_UseTestAds = true;

	private static readonly bool Development_UseTestAds = true;
}
