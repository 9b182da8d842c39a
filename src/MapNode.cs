/*
 * Holds a map node's grid position and type, and lets nodes be sorted by position.
 */
using System;
using UnityEngine;

/// <summary>
/// 地图节点类
/// </summary>
[Serializable]
public class MapNode : IComparable<MapNode>
{
    public Vector2Int Pos;
    public MapNodeType NodeType;

    public MapNode(Vector2Int pos, MapNodeType nodeType)
    {
        this.Pos = pos;
        this.NodeType = nodeType;
    }

    /// <summary>
    /// Leaves NodeType at its default value.
    /// </summary>
    public MapNode(int x, int y)
    {
        this.Pos = new Vector2Int(x, y);
    }

    public MapNode(Vector2Int pos)
    {
        this.Pos = pos;
    }

    /// <summary>
    /// Orders by x, then y, with null before any node: (1,5) comes before (2,0), and (2,0) before
    /// (2,3).
    /// </summary>
    public int CompareTo(MapNode other)
    {
        if (other == null) return 1;

        if (this.Pos.x > other.Pos.x) return 1;
        if (this.Pos.x < other.Pos.x) return -1;
        if (this.Pos.y > other.Pos.y) return 1;
        if (this.Pos.y < other.Pos.y) return -1;
        return 0;
    }
}
