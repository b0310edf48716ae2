// Stand-in for the Flurry analytics plug-in: prints each event and its parameters.
using System;
using System.Collections.Generic;

public static class Flurry
{
	/// <summary>
	/// This stub only prints the key, whereas Flurry's plug-in starts an analytics session with it.
	/// </summary>
	public static void initialize(string _ApiKey)
	{
		Console.WriteLine("[flurry] initialize " + _ApiKey);
	}

	public static void logEvent(string _Event, Dictionary<string, string> _Parameters)
	{
		Console.WriteLine("[flurry] event " + _Event + Describe(_Parameters));
	}

	public static void beginTimedEvent(string _Event, Dictionary<string, string> _Parameters)
	{
		Console.WriteLine("[flurry] begin " + _Event + Describe(_Parameters));
	}

	public static void endTimedEvent(string _Event, Dictionary<string, string> _Parameters)
	{
		Console.WriteLine("[flurry] end " + _Event + Describe(_Parameters));
	}

	private static string Describe(Dictionary<string, string> _Parameters)
	{
		string text = "";
		if(_Parameters != null) {
			foreach(KeyValuePair<string, string> pair in _Parameters) {
				text += " " + pair.Key + "=" + pair.Value;
			}
		}
		return text;
	}
}
