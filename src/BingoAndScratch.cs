/*
 * Opens a queue of popup mini-games of one type, one at a time: OpenBingoOrScratch stores the type
 * and count, and each HandleClose opens the next round until the count runs out, then hides
 * everything. Each Open method shows the shared dark backdrop and the chosen game object, then
 * calls its Init.
 */
using NaughtyAttributes;
using UnityEngine;

public class BingoAndScratch : MonoBehaviour
{
    public GameObject BlackBG;
    public Bingo_Generate Bingo;
    public Scratch_Generate Scratch;
    public WonderFrog_Generate WonderFrog;
    public GameObject Page_HaveMoney;
    public GameObject Page_None;
    private int nowNum;
    private string nowType;

    public void OpenBingoOrScratch(string type, int num)
    {
        nowType = type;
        nowNum = num;
        HandleOpen();
    }

    private void HandleOpen()
    {
        // A count of zero or less opens nothing and leaves the counter as it is.
        if (nowNum <= 0)
            return;

        if (nowType == "Bingo")
            OpenBingo();
        else if (nowType == "Scratch")
            OpenScratch();
        else if (nowType == "WonderFrog")
            OpenWonderFrog();

        // The count drops after the open, whether or not the type matched, so a type other than
        // the three names still uses up a round.
        nowNum--;
    }

    public void Close()
    {
        BlackBG.SetActive(false);
        Bingo.gameObject.SetActive(false);
        Scratch.gameObject.SetActive(false);
        WonderFrog.gameObject.SetActive(false);
    }

    [Button]
    public void OpenBingo()
    {
        BlackBG.SetActive(true);
        Bingo.gameObject.SetActive(true);
        Bingo.Init();
    }
    [Button]
    public void OpenScratch()
    {
        BlackBG.SetActive(true);
        Scratch.gameObject.SetActive(true);
        Scratch.Init();
    }

    [Button]
    public void OpenWonderFrog()
    {
        BlackBG.SetActive(true);
        WonderFrog.gameObject.SetActive(true);
        WonderFrog.Init();
    }

    /// <summary>
    /// Hides both result pages first, then either starts the next round with the same stored type
    /// or closes the backdrop and all three games.
    /// </summary>
    public void HandleClose()
    {
        Page_HaveMoney.SetActive(false);
        Page_None.SetActive(false);
        if (nowNum > 0)
        {
            HandleOpen();
        }
        else
            Close();
    }
}
