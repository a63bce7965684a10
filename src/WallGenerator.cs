/*
 * Lays out the wall points side by side and spawns one wall per column from the player's wall
 * levels. It keeps the spawned walls in WallControllerList for lookup and deletion, and creates
 * health bars for them.
 */
using UnityEngine;
using System.Collections.Generic;

public class WallGenerator : MonoBehaviour
{
    public GameObject[] WallPoints;

    public GameObject[] Walls;

    public static WallGenerator sInstance;

    public Vector2 WallSize;

    public GameObject HealthBar;

    public List<WallController> WallControllerList = new List<WallController>();

    void Awake()
    {
        sInstance = this;
    }
    
    void Start()
    {
        for(int i = 0; i < WallPoints.Length; i++)
        {
            // Each point moves right by its index times WallSize.x. For example, point 3 with
            // width 120 moves 360.
            WallPoints[i].transform.position += Vector3.right * i * WallSize.x;
        }
    }

    public void ResetWall()
    {
        // Seven columns are fixed here, so WallPoints must have at least seven entries.
        for(int x = 0; x < 7; x++)
        {
            int wallLevel = PlayerController.sInstance.GetWallLevel(x);
            // The level is used as an index into Walls, and Generate stores it plus one as the
            // wall's Level.
            Generate(wallLevel, x);
        }
    }

    public void DeleteWalls()
    {
        // Removes the health bars, destroys every live wall and empties the list.
        RemoveHealthBar();
        foreach(WallController wall in WallControllerList)
        {
            if(wall != null)
                Destroy(wall.gameObject);
        }
        WallControllerList.Clear();

    }

    private void Generate(int iWall, int position)
    {
        foreach(WallController wall in WallControllerList)
        {
            // Replaces any existing wall in this column, and takes the old entry out of the list.
            if(wall.Column == position)
            {
                if(wall != null)
                    Destroy(wall.gameObject);
                WallControllerList.Remove(wall);
                // The break is required, because removing from the list inside foreach invalidates
                // the enumerator.
                break;
            }
        }
        GameObject go = (GameObject)Instantiate(Walls[iWall]);
        go.transform.parent = WallPoints[position].transform;
        // The new wall is parented to the column's point and then moved onto it.
        go.transform.position = go.transform.parent.position;
        WallController wallController = go.GetComponent<WallController>();
        wallController.Column = position;
        wallController.Level = iWall + 1;
        // The handler drops the wall from the list when its OnDestroy event fires.
        wallController.OnDestroy += (WallController wall) =>
        {
            WallControllerList.Remove(wall);

        };
        WallControllerList.Add(wallController);
    }

    public WallController GetWall(int x)
    {
        foreach(WallController wall in WallControllerList)
        {
            if(wall.Column == x)
            {
                // Returns the first wall in column x, or null if there is none.
                return wall;
            }
        }

        return null;
    }

    public void ShowHealthBar()
    {
        foreach (WallController wall in WallControllerList)
        {
            // Each bar sits 80 above the wall point, under that point's parent. It copies the HP
            // values once and keeps no link to the wall.
            HealthBar bar = ((GameObject)Instantiate(HealthBar.gameObject)).GetComponent<HealthBar>();
            bar.transform.parent = wall.transform.parent.parent;
            bar.transform.position = wall.transform.parent.position + Vector3.up * 80f;
            bar.MaxHealth = wall.MaxHP;
            bar.Health = wall.CurrentHP;
        }
    }

    public void RemoveHealthBar()
    {
        // Only health bars under this generator's own hierarchy are found.
        foreach (HealthBar bar in transform.GetComponentsInChildren<HealthBar>())
        {
            // destory instead of destory immediate, due to getcomponentinchildren will return object to be destory
            Destroy(bar.gameObject);
        }
    }
}
