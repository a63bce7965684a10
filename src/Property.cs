/*
 * Global switches read by gameplay code, such as PlayerController's Reset, StartAll and
 * UnAdvertisment checks and the opening skip. The static constructor runs init before any member
 * is first used. When release is true, init turns skipOP, auto, logging and Reset off and
 * analytics on, overriding the initializers above.
 */
using UnityEngine;

public static class Property {
	public static bool release = true;
	public static int BundleIndex = 0;
    public static int LanguageIndex = 0;
    public static bool StartAll = false;
    public static bool AlwaysBuy = false;
    public static bool Reset = false;
    public static bool skipOP = false;
    public static bool UnAdvertisment = false;
    public static bool analytics = false;
    public static bool logging = false;
    public static string logfile = "dance.log";
	public static bool auto = false;
	public static float autoTimeScale = 1.0f;
    public static string BundleIdentifier = "jp.brarovik.taose";
    public static SystemLanguage[] supportLanguages = new SystemLanguage[] {SystemLanguage.Japanese, SystemLanguage.English, SystemLanguage.Korean, SystemLanguage.Chinese};
	static Property() {
		init();
	}
	
	public static void init () {
		if (release) {
			skipOP = false;
			auto = false;
			analytics = true;
			logging = false;
			Reset = false;
		}
	}
}
