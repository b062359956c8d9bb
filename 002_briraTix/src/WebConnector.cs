/*
 * Static connectivity check that works like HttpConnector's: a blocking DNS lookup of the
 * configured host, with any exception meaning offline.
 */
using System;
using System.Net;
using UnityEngine;

public class WebConnector
{
	public static bool HaveInternetConnection()
	{
		bool result;
		try
		{
			Dns.GetHostEntry(EnvironmentVariables.ConnectivityHost);
			result = true;
		}
		catch (Exception ex)
		{
			Debug.Log("No internet connection found: " + ex);
			result = false;
		}
		return result;
	}
}
