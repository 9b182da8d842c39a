/*
 * Serializable entry record pairing an ID and display name with explanation text.
 */
using System;

[Serializable]
public class Class_Entry
{
    public string ID;
    public string Name;
    public string Explain;

    public Class_Entry(string id, string name, string explain)
    {
        this.ID = id;
        this.Name = name;
        this.Explain = explain;
    }
}
