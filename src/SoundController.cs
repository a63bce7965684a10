/*
 * Plays background music and sound effects through one scene instance reached by static calls, so
 * that instance must have run Awake before any call. Music and effects each play only while both
 * the SetAudioConfig switch and the player's matching setting are on. Repeats of the same effect
 * are throttled by SEPlayDeltaTime, and vibration by a fixed 0.3 seconds.
 */
using UnityEngine;

public enum SEClips
{
	CHANGE,
	ICE,
	POISON,
	THUNDER,
	FIRE,
	BOMB,
	WIND,
	EMIT,
	WIN,
	CONCAT,
	SLIME_DAMAGE,
	GOLEM_DAMAGE,
	MONOLITH_DAMAGE,
	SLIME_END,
	GOLEM_END,
	MONOLITH_END,
	PURCHASE,
	SHOP_CAT,
	CLICK,
	HEAL_WALL,
	HEAL_ENEMY,
	BOYOYON,
	EMIT2,
	EMIT3,
	LVUP
}

public enum BGMClips
{
	BGM01,
	BGM02,
	BGM03,
	STATUS,
	MAOU,
	WIN
}

public class SoundController : MonoBehaviour
{
	public float SEPlayDeltaTime = 0.5f;
	public AudioSource	BGMPlayer;
	public AudioClip[]	BGMList;
	public AudioClip[]	SEList;
	private static SoundController sInstance;
	 
	private static float mLastPlayedTime = 0.0f;
	private static SEClips	previousSE;

	public static float mVibeTime = 0.0f;

	private static bool sIsSEEnabled = true;
	private static bool sIsBGMEnabled = true;

	void Awake ()
	{
		sInstance = this;
	}

	// Use this for initialization
	void Start ()
	{
		sInstance.audio.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
	}
	
	public static void SetAudioConfig( bool iSEEnabled, bool iBGMEnabled )
	{
		sIsSEEnabled = iSEEnabled;
		sIsBGMEnabled = iBGMEnabled;
	}

	public static void Vibe()
	{
		if( PlayerController.sInstance.SettingVibe == true )
		{
			if (Time.time - mVibeTime > 0.3f)
			{
				Handheld.Vibrate ();
				mVibeTime = Time.time;
			}
		}
	}

  	public static void PlayBGM( BGMClips clipIndex ) {
		if( sIsBGMEnabled == false )
		{
			return;
		}

		if ( !PlayerController.sInstance.SettingBGM ) {
			return;

		}

		sInstance.BGMPlayer.Stop();
		// The clip index is the enum's position, so BGMList must follow BGMClips order.
		sInstance.BGMPlayer.clip = sInstance.BGMList[(int)clipIndex];
		sInstance.BGMPlayer.Play();
	}

	public static void PlayStageBGM() {
		// Worlds other than 0, 1 and 2 leave the current music playing.
		if( GameManager.CurrentWorld == 0 ) {
			PlayBGM( BGMClips.BGM01 );
		}else if( GameManager.CurrentWorld == 1 ) {
			PlayBGM( BGMClips.BGM02 );
		}else if( GameManager.CurrentWorld == 2 ) {
			PlayBGM( BGMClips.BGM03 );
		}
	}

	public static void StopBGM() 
	{
		sInstance.BGMPlayer.Stop();
	}

	public static void PlaySE( SEClips index )
	{
		if( sIsSEEnabled == false )
		{
			return;
		}

		if ( !PlayerController.sInstance.SettingSE ) {
			return;
		}
	
		// Example with the 0.5 s default: ICE at 1.0 s, then ICE again at 1.3 s is dropped, but
		// FIRE at 1.3 s plays; any different clip in between clears the throttle.
		if (previousSE == index) {
			if ((Time.time - mLastPlayedTime) < sInstance.SEPlayDeltaTime) {
				return;
			}
		}
		// The shared effect source keeps the last pitch, so this resets it to normal after a
		// pitched call.
		sInstance.audio.pitch = 1.0f;
		mLastPlayedTime = Time.time;
		previousSE = index;
		sInstance.audio.PlayOneShot( sInstance.SEList[(int)index] );
	}

	public static void PlaySE( SEClips index, float Pitch )
	{
		if( sIsSEEnabled == false )
		{
			return;
		}
		
		if ( !PlayerController.sInstance.SettingSE ) {
			return;

			}

		if (previousSE == index) {
			if ((Time.time - mLastPlayedTime) < sInstance.SEPlayDeltaTime) {
				return;
			}
		}
		sInstance.audio.pitch = Pitch;
		mLastPlayedTime = Time.time;
		previousSE = index;
		sInstance.audio.PlayOneShot( sInstance.SEList[(int)index] );
	}
}
