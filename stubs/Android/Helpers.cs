// Stand-in for the phone's Java helper classes that Native.cs reaches through AndroidJavaClass:
// each call is recorded (and reported as a [device] line); the store never sells.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Android
{
	public static class Device
	{
		/// <summary>The calls the game made to the phone, in order ("trackPageView /stage/1").</summary>
		public static List<string> Calls = new List<string>();
		/// <summary>Set from the phone's pause of the app until its resume: sound may not resume yet.</summary>
		internal static bool Paused;

		internal static void Record(string call)
		{
			Calls.Add(call);
			Engine.Report("[device] " + call);
		}
	}

	public static class AppHelper
	{
		/// <summary>The phone's clock, as text that DateTime.Parse reads.</summary>
		public static string getApplicationBootTime() { return DateTime.Now.ToString("s"); }
		/// <summary>0: sound may resume; 1: the app is paused, not yet.</summary>
		public static int getSoundResume() { return Device.Paused ? 1 : 0; }
		public static void goReview() { Device.Record("goReview"); }
		public static void goDeveloperSite() { Device.Record("goDeveloperSite"); }
		public static void setShopMode(bool flag) { Device.Record("setShopMode " + flag); }
	}

	public static class InAppBillingHelper
	{
		/// <summary>Asks the store for a product; the store answers unpaid, so nothing is bought.</summary>
		public static void requestMarket(int index) { Device.Record("requestMarket " + index); }
	}

	public static class AnalyticsHelper
	{
		public static void trackPageView(string page) { Device.Record("trackPageView " + page); }
	}
}
