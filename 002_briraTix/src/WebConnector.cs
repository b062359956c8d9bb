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
			Dns.GetHostEntry("www.google.com");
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
