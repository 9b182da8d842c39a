/*
 * Serializable named list of cards that starts out empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Class_CardCollection
{
    public string Name;
    public List<CardInfo> Cards;
    public Class_CardCollection()
    {
        Cards = new List<CardInfo>();
    }
}
