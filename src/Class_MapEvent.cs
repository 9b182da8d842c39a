/*
 * Serializable map event data: text content plus choices, each pairing a description with an
 * effect string.
 */
using System;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

[Serializable]
public class MapEventChoice
{
    /// <summary>
    /// ResizableTextArea only changes how the field is edited in the inspector.
    /// </summary>
    [ResizableTextArea]
    public string Description;
    [ResizableTextArea]
    public string Effect;

    public MapEventChoice(string description, string effect)
    {
        this.Description = description;
        this.Effect = effect;
    }
}

[Serializable]
public class Class_MapEvent
{
    public string ID;
    public string Name;
    public string LimitStage;
    public string Character;
    [ResizableTextArea]
    public string Content;
    public List<MapEventChoice> Choices;
    public bool Used;

    /// <summary>
    /// Any ID containing '-' marks a sub-event.
    /// </summary>
    public bool isSubEvent => ID.Contains("-");
}
