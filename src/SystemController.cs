/*
 * Holds per-scenario enemy stats and a list of enemy prefabs, and copies the matching stats onto
 * enemy instances. Both the instance and the static prefab list are set during startup.
 */
using UnityEngine;

public class SystemController : MonoBehaviour
{
    public static SystemController sInstance;

    public GameObject[] EnemyList;

    public EnemyDataSet[] EnemyDatas;

    public static GameObject[] sEnemyList;

    void Awake()
    {
        sInstance = this;
    }
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // sEnemyList is only filled in Start, so it stays null before this component has started.
        sEnemyList = EnemyList;
    }

    public static void OverWriteEnemyInfo(EnemyController enemy)
    {
        // The data set is picked by GameManager.CurrentScenario, which must be a valid index into
        // EnemyDatas.
        foreach (EnemyInfo enemyInfo in sInstance.EnemyDatas[GameManager.CurrentScenario].EnemyInfoList)
        {
            // Unity appends "(Clone)" to instantiated copies, so it is stripped before comparing
            // names. Every matching entry is applied, so the last match wins.
            if (enemyInfo.Name == enemy.name.Replace("(Clone)", string.Empty))
            {
                enemy.MoveDistance = enemyInfo.MoveDistance;
                enemy.HP = enemyInfo.HP;
                enemy.Strength = enemyInfo.Strength;
                enemy.Exp = enemyInfo.Exp;
                enemy.Waru = enemyInfo.Waru;
                enemy.HealStrength = enemyInfo.HealStrength;
                enemy.HealCount = enemyInfo.HealCount;
            }
        }
    }

}

[System.Serializable]
public class EnemyDataSet
{
    public EnemyInfo[] EnemyInfoList;
}
