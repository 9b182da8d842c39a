/*
 * Inspector buttons that load one part of a save (lands, pendants or bag) by building a GameLoad
 * and passing it to that part's manager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Manager;
using NaughtyAttributes;

public class Test_LoadPart : MonoBehaviour
{
    public int LoadArchiveIndex;

    [Button]
    public void LoadLand()
    {
        GameLoad gameLoad = new GameLoad();
        // For example, index 2 gives the path "Archive2.rc".
        gameLoad.path = "Archive" + LoadArchiveIndex + ".rc";
        LandManager.instance.Load(gameLoad);
    }
    [Button]
    public void LoadPendant()
    {
        GameLoad gameLoad = new GameLoad();
        gameLoad.path = "Archive" + LoadArchiveIndex + ".rc";
        PendantManager.instance.Load(gameLoad);
    }
    [Button]
    public void LoadBag()
    {
        GameLoad gameLoad = new GameLoad();
        gameLoad.path = "Archive" + LoadArchiveIndex + ".rc";
        BagManager.Instance.Load(gameLoad);
    }
}
