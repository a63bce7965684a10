using UnityEngine;
using ex;
using ex2D;
using ex2D.Detail;

/// <summary>
/// メッセージリスト.
/// </summary>
public class MessageList : MonoBehaviour
{	
	/// <summary>
	/// ボスメッセージ.
	/// </summary>
	public string[] BossMessages ;

	/// <summary>
	/// インスタンス.
	/// </summary>	
	public static MessageList sInstance ;
		
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		// The last instance to wake wins; nothing here clears it when the object is destroyed.
		sInstance = this ;
	}
}
