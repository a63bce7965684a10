/*
 * Wraps static calls into Android Java helper classes for billing, analytics, store and site
 * links, screen lock, sound resume, ad-removal and daily-present status, boot time, quit and age
 * check. Each helper class name is Property.BundleIdentifier plus a suffix, and it is called
 * through AndroidJavaClass.CallStatic. Every method first checks Property.release and, outside
 * release builds, returns early with a fixed default instead of calling Java.
 * GetApplicationBootTime also records in a static flag whether a native time was parsed, and
 * IsNativeTimeReceived reads that flag later.
 */
using UnityEngine;
using System;

public static class Native
{

    /**
     * 通信中表示をONに
     */
    public static void ShowIndicator()
    {
        if (!Property.release)
        {
            return;
        }
    }

    /**
     * 通信中表示をOFFに
     */
    public static void HideIndicator()
    {
        if (!Property.release)
        {
            return;
        }
    }

    /**
	 * 購入リクエスト
	 */
    public static void RequestPurchase(int index)
    {
        if (!Property.release)
        {
            return;
        }
        // The class name is the bundle identifier followed by .InAppBillingHelper, and index is
        // passed unchanged to the Java requestMarket method.
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".InAppBillingHelper");
        cls.CallStatic("requestMarket", index);
    }

    /**
     * Google Analytics
     */
    public static void TrackPageView(string page)
    {
        if (!Property.release)
        {
            return;
        }

        // A page view is sent only when both release and Property.analytics are true, so either
        // flag being false drops it.
        if (!Property.analytics)
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AnalyticsHelper");
        cls.CallStatic("trackPageView", page);
    }

    /// <summary>
    /// Level tracer.
    /// L=ステージ
    /// </summary>
    /// <param name="level">Level.</param>
    public static void TrackLevelCount(int level)
    {
        // Builds paths like /L/3 for level 3. The dance and prize trackers use /D/ and /P/ the
        // same way, so all of them pass through TrackPageView's guards.
        TrackPageView("/L/" + level);
    }

    /// <summary>
    /// Dance tracer.
    /// D=初歩
    /// </summary>
    /// <param name="dance">Dance.</param>
    public static void TrackDanceCount(int dance)
    {
        TrackPageView("/D/" + dance);
    }

    /// <summary>
    /// Prizes the count.
    /// P=ビンゴカード
    /// </summary>
    /// <param name="prize">Prize.</param>
    public static void TrackPrizeCount(int prize)
    {
        TrackPageView("/P/" + prize);
    }

    public static void goReview()
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            cls.CallStatic("goReview");
        }
    }

    public static void goDeveloperSite()
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            cls.CallStatic("goDeveloperSite");
        }
    }

    /**
     * 画面ロック
     * return -> true 画面ロックを解除
     */
    public static bool getScreenLockMode()
    {
        if (!Property.release)
        {
            // Outside release the lock mode reads as true, the same value an exact "true" from
            // Java gives.
            return true;
        }

        bool flag = true;
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            string text = cls.CallStatic<string>("getScreenLockMode");
            // Java returns a string, and only the exact text "true" gives true.
            flag = text.Equals("true");
        }
        return flag;
    }

    /**
    * 画面ロック
    * flag -> true 画面ロックを解除
    */
    public static void setScreenLockMode(bool flag)
    {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            // The flag is sent as the string "true" or "false", the form getScreenLockMode
            // compares against.
            cls.CallStatic("setScreenLockMode", flag ? "true" : "false");
        }
    }

    /// <summary>
    /// Gets the sound resume.
    /// </summary>
    /// <returns>レジューム値</returns>
    public static int getSoundResume()
    {
        if (!Property.release)
        {
            // Non-release builds report a resume value of 0.
            return 0;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            return cls.CallStatic<int>("getSoundResume");
        }
        return 0;
    }

    /**
     * 購入済みかどうかのチェック
     */
    public static bool IsAdsRemoved()
    {
        if (!Property.release)
        {
            // Outside release, ads count as removed, so callers see the purchased state.
            return true;
        }

        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        if (cls != null)
        {
            int flag = cls.CallStatic<int>("isAdsRemoved");
            // Java returns an int, and only 1 means ads are removed.
            return flag == 1;
        }
        return false;
    }

    /**
     * ショップメニューボタン表示切り替え
     */
    public static void SetShopMenuButton(bool flag)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        cls.CallStatic("setShopMode", flag);
    }

    /**
     * デイリープレゼントが有効かどうか
     */
    public static bool IsDailyPresentEnable()
    {
        if (!Property.release)
        {
            // Outside release, the daily present counts as enabled.
            return true;
        }

        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        int flag = cls.CallStatic<int>("isDailyPresentEnable");
        return flag == 1;
    }

    /// <summary>
    /// ネイティブ側の時間がとれているかどうか？
    /// デイリープレゼントモードの場合にGetApplicationBootTimeでとれた時間に対して
    /// 動作をかえる必要性があるので
    /// </summary>
    /// <value><c>true</c> if this instance is native time received; otherwise, <c>false</c>.</value>
    private static bool isNativeTimeReceived = false;

    /// <summary>
    /// Returns false until GetApplicationBootTime has set the flag, and again after any call that
    /// failed to parse a time.
    /// </summary>
    public static bool IsNativeTimeReceived()
    {
        return isNativeTimeReceived;
    }

    /**
     * 端末の日時を取得
     */
    public static DateTime GetApplicationBootTime()
    {
        if (!Property.release)
        {
            // Outside release, the result is DateTime.MinValue, yet the time is still marked as
            // received.
            isNativeTimeReceived = true;
            return DateTime.MinValue;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        string time = cls.CallStatic<string>("getApplicationBootTime");

        // The flag is cleared before parsing, so a null, empty or unparsable string leaves it
        // false.
        isNativeTimeReceived = false;

        if (time != null && !time.Equals(string.Empty))
        {
            try
            {
                // DateTime.Parse follows the current culture. Text it cannot read throws, and the
                // catch returns MinValue with the flag still false.
                DateTime d = DateTime.Parse(time);
                isNativeTimeReceived = true;
                return d;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }
        return DateTime.MinValue;
    }

    /**
     * 終了
     */
    public static void applicationQuit()
    {
        if (!Property.release)
        {
            return;
        }

        // Quit runs only when Property.BundleIndex is 2; other bundles skip the Java call, and
        // agecheck applies the same rule.
        if (Property.BundleIndex != 2)
        {
            return;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        cls.CallStatic("quit");
    }

    /**
    * 年齢認証
    */
    public static void agecheck()
    {
        if (!Property.release)
        {
            return;
        }

        if (Property.BundleIndex != 2)
        {
            return;
        }
        AndroidJavaClass cls = new AndroidJavaClass(Property.BundleIdentifier+".AppHelper");
        cls.CallStatic("agecheck");
    }

}
