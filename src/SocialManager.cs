using UnityEngine;

namespace FlickRailDefense
{
	/// <summary>
	/// Shares a message by opening the service's share page.
	/// </summary>
	public class SocialManager
	{
		/// <summary>Shares the game's store page with the message.</summary>
		public static void PostFeedFaceBook(string iTitle, string iMessage)
		{
			string aLink = "https://play.google.com/store/apps/details?id=" + Property.BundleIdentifier;
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + System.Uri.EscapeDataString(aLink) + "&t=" + System.Uri.EscapeDataString(iTitle) + "&quote=" + System.Uri.EscapeDataString(iMessage));
		}

		public static void PostFeedTwitter(string iMessage)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(iMessage));
		}
	}
}
