using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bag-skin picker of the menu. SceneLoader asks it for the skin of the coming run: a random
/// one among the unlocked skins the player marked as favourite in the archive's "BagSkin" list,
/// which it first fills with the skins it holds when the archive has none.
/// </summary>
public class SkinDisplay : MonoBehaviour
{
    [Tooltip("没有收藏的皮肤时使用")]
    public string DefaultSkinName = "default";
    [Tooltip("所有袋子皮肤，存档还没有皮肤列表时存入")]
    public List<Class_BagSkin> BagSkins;

    /// <summary>
    /// 从收藏的（已解锁的）袋子皮肤中随机取一个，没有则用默认皮肤
    /// </summary>
    public string GetRandomBagSkinInFavorite()
    {
        string path = SaveManager._instance.ArchiveSavePath;
        // 结算的解锁（Summary_Main）和之后的开局都读这份列表
        if (!ES3.KeyExists("BagSkin", path))
            ES3.Save("BagSkin", BagSkins, path);

        List<Class_BagSkin> skins = ES3.Load<List<Class_BagSkin>>("BagSkin", path);
        List<Class_BagSkin> favorites = skins.FindAll(s => s.IsFavorite && s.isUnLocked);
        if (favorites.Count == 0)
            return DefaultSkinName;
        // 外观用的随机，不动局内的种子随机序列
        return favorites[Random.Range(0, favorites.Count)].SkinName;
    }
}
