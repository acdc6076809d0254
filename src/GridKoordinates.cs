using System;
using UnityEngine;

/// <summary>
/// Puts Hanna's marker on the military map's grid, by cell or by a named location.
/// </summary>
public class GridKoordinates : MonoBehaviour
{
    [Serializable]
    public class Location
    {
        public string name;
        public int x;
        public int y;
    }

    [SerializeField]
    private RectTransform hanna;

    [SerializeField]
    private float cellSize;

    [SerializeField]
    private Location[] locations;

    /// <summary>
    /// Cell 3/7 with a cell size of 100 puts the marker at (300, 700).
    /// </summary>
    public void SetHannaToKoordinate(int x, int y)
    {
        hanna.anchoredPosition = new Vector2(x * cellSize, y * cellSize);
    }

    /// <summary>
    /// Names match ignoring case, since story commands arrive lowercased.
    /// </summary>
    public void SetHannaLocation(string locationName)
    {
        foreach (Location location in locations)
        {
            if (string.Equals(location.name, locationName, StringComparison.OrdinalIgnoreCase))
            {
                SetHannaToKoordinate(location.x, location.y);
                return;
            }
        }
        Debug.LogError("Unknown location for Hanna: " + locationName);
    }
}
