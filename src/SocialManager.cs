using UnityEngine;

namespace FlickRailDefense
{
	/// <summary>
	/// Shares a message by opening the service's share page.
	/// </summary>
	public class SocialManager
	{
		public static void PostFeedFaceBook(string iTitle, string iMessage)
		{
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?t=" + System.Uri.EscapeDataString(iTitle) + "&quote=" + System.Uri.EscapeDataString(iMessage));
		}

		public static void PostFeedTwitter(string iMessage)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(iMessage));
		}
	}
}
