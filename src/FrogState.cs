/*
 * Holds one frog reaction, keyed by ID, and picks a random animation name and a random chat line
 * from it each time the reaction fires. Chat lines come from ChatContent, which is split on '$'
 * once and then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using Spine;
using Spine.Unity;
using TMPro;

[Serializable]
public class FrogState
{
    public string ID;
    public string ChatContent;

    public List<string> AnimationName;
    public bool isLoop;
    public bool isReplaceIdle;

    private string[] ChatContentList;
    private bool hasInit = false;
    private int lastChatIndex = -1;

    public string RandomChat()
    {
        if (!hasInit)
        {
            // Parsed only on the first call, so later changes to ChatContent are ignored. Example:
            // "Hi$\nBye$" becomes ["Hi", "Bye"], with empty pieces dropped.
            ChatContentList = ChatContent.Replace("\n", "").Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
            hasInit = true;
        }

        if(ChatContentList.Length == 0) return "";

        int index;
        if (ChatContentList.Length == 1)
        {
            index = 0;
        }
        else
        {
            index = UnityEngine.Random.Range(0, ChatContentList.Length);
            // Rerolls so the same line never shows twice in a row when there are two or more
            // lines.
            while (index == lastChatIndex)
            {
                index = UnityEngine.Random.Range(0, ChatContentList.Length);
            }
        }

        lastChatIndex = index;

        return ChatContentList[index];
    }

    public string RandomAni()
    {
        if (AnimationName.Count > 0)
        {
            return AnimationName[UnityEngine.Random.Range(0, AnimationName.Count)];
        }
        return "";
    }
}
