/*
 * Names what is waiting: a land tile by grid coordinate or a card by index, with IsLandItem
 * telling which field applies.
 */
using UnityEngine;

public class WaitCardIdentifier
{
    public bool IsLandItem;//Update:是土地道具还是商品卡
    public Vector2Int Coordinate;
    public int Index;

    //草
    public WaitCardIdentifier()
    {
    }


    public WaitCardIdentifier( Vector2Int coodinate)
    {
        IsLandItem = true;
        Coordinate = coodinate;
    }


    //Card
    public WaitCardIdentifier(int index)
    {
        IsLandItem = false;
        Index = index;
    }
}
