/*
 * Global tuning values held in static fields; TileSnapper and YSort read the grid and sorting
 * ones.
 */
using UnityEngine;

public static class Setting
{
    public static float tileSize = 1;
    public static float coefficient = 10;
    /// <summary>
    /// YSort clamps its sorting order into the lowestLayer to highestLayer range.
    /// </summary>
    public static int defaultYSortOffset = 400;
    public static int lowestLayer = 0;
    public static int highestLayer = 5000;
    
    public static Vector3 defaultFollowOffset = new Vector3(0, 0, 0);    
    public static float fadeAlpha = 0.4f;
    public static Vector3 showInventoryPosition = new Vector3(960, 350, 0);
    public static Vector3 hideInventoryPosition = new Vector3(960, -250, 0);
}
