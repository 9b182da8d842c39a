/*
 * Drives the difficulty picker. It builds a strip of difficulty scrolls and explanation labels
 * from GameManager.instance.DifficultyList, then slides both strips so the selected index sits in
 * view. Init must run first: it builds the strips, loads per-character progress when the unlock
 * process is on, and resets the selection. Left and right clicks change NowIndex and call Move,
 * which publishes the choice to GameManager, rewrites the explanation text and animates; at a
 * limit the clicks play a short bounce instead. The three per-character lists are indexed 0
 * StrongGrow, 1 Animal, 2 Blood, matching their save keys.
 */
using DG.Tweening;
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;


public class Display_Difficulty : MonoBehaviour
{
    /// <summary>
    /// Set in Init from the difficulty list; OnRightButtonClick treats difficultyNum - 1 as the
    /// highest selectable index.
    /// </summary>
    private int difficultyNum; //有几个难度

    public int NowIndex = 1; //当前选择的难度

    /// <summary>
    /// Only checked when NeedUnlockProcess is on; LoadLastDifficulty sets it to the character's
    /// passed maximum plus one, so a passed 3 allows index 4.
    /// </summary>
    public int NowMaxIndex = 1; //当前解锁的最大难度

    public GameObject GO_NewTip;

    [Header("左右按钮")]
    public Button Btn_Right;
    public GameObject GO_Btn_Left;
    public GameObject GO_Btn_Right;





    [Header("生成")]
    public Difficulty_Scroll Prefab_Scroll;
    public Transform Parent;
    public Vector2 BeginPos;
    public float Offset;

    [Header("解释生成")]
    public GameObject Prefab_Explain;
    public Transform Parent_Expain;
    public Vector2 ExpainBeginPos;
    private Vector2 NowPos;
    private Vector2 NowExplainPos;
    public float ExpainOffset;

    public FMODUnity.StudioEventEmitter SFX_Move;

    public int nowCharacterIndex;

    public List<GameObject> GO_Scrolls;


    /// <summary>
    /// Shared by Move and both bounce animations; each kills the running sequence before starting,
    /// so at most one slide runs at a time.
    /// </summary>
    Sequence seq;



    [Header("各职业难度数据")]
    public List<int> NowDifficultys = new List<int> { 1, 1, 1 };
    public List<int> NowPassMaxDifficultys = new List<int> { 0, 0, 0 };
    public List<int> NowChooseMaxDifficultys = new List<int> { 1, 1, 1 };

    public TMPro.TextMeshProUGUI TMP_Explain;


    #region 生成解锁流程的初始化
    /// <summary>
    /// Unlock data is loaded before anything reads it. Without the unlock process, the plain saved
    /// difficulty is applied for character 0. With it, the selection stays at 1 and nothing moves
    /// until LoadLastDifficulty is called for a character.
    /// </summary>
    public void Init()
    {
        difficultyNum = GameManager.instance.DifficultyList.Count;
        GenerateDifficulty();
        LoadUnlockDiff();
        NowIndex = 1;
        if (!GameManager.instance.NeedUnlockProcess)
        {
            LoadLastDifficulty(0);
        }
    }

    public void LoadLastDifficulty(int characterIndex = 0)
    {
        nowCharacterIndex = characterIndex;
        GameManager.instance.CharacterIndex = characterIndex;
        string archivePath = SaveManager._instance.ArchiveSavePath;


        if (GameManager.instance.NeedUnlockProcess)
        {
            // In unlock mode the per-character saved choice is used and the shared "Difficulty"
            // key is never read.
            NowIndex = NowDifficultys[nowCharacterIndex];
            NowMaxIndex = NowPassMaxDifficultys[nowCharacterIndex] + 1;
            Move();
            return;
        }

        // With no saved value, NowIndex keeps its value and Move is not called, so the strips and
        // GameManager.Difficulty stay as they were.
        if (ES3.KeyExists("Difficulty", archivePath))
        {
            int data = ES3.Load<int>("Difficulty", archivePath);
            NowIndex = data;
            Move();
        }
    }



    public void LoadUnlockDiff()
    {
        if (!GameManager.instance.NeedUnlockProcess)
        {
            return;
        }

        string archivePath = SaveManager._instance.ArchiveSavePath;


        if (ES3.KeyExists("PassMaxDifficulty-StrongGrow", archivePath))
        {
            int data = ES3.Load<int>("PassMaxDifficulty-StrongGrow", archivePath);
            NowPassMaxDifficultys[0] = data;
        }
        if (ES3.KeyExists("PassMaxDifficulty-Animal", archivePath))
        {
            int data = ES3.Load<int>("PassMaxDifficulty-Animal", archivePath);
            NowPassMaxDifficultys[1] = data;
        }
        if (ES3.KeyExists("PassMaxDifficulty-Blood", archivePath))
        {
            int data = ES3.Load<int>("PassMaxDifficulty-Blood", archivePath);
            NowPassMaxDifficultys[2] = data;
        }

        if (ES3.KeyExists("Difficulty-StrongGrow", archivePath))
        {
            int data = ES3.Load<int>("Difficulty-StrongGrow", archivePath);
            NowDifficultys[0] = data;
        }
        if (ES3.KeyExists("Difficulty-Animal", archivePath))
        {
            int data = ES3.Load<int>("Difficulty-Animal", archivePath);
            NowDifficultys[1] = data;
        }
        if (ES3.KeyExists("Difficulty-Blood", archivePath))
        {
            int data = ES3.Load<int>("Difficulty-Blood", archivePath);
            NowDifficultys[2] = data;
        }

        // These run after NowDifficultys is filled, so Max compares against the loaded value;
        // saved choose-max 2 with current 5 gives 5. If a key is missing, the default 1 stays even
        // when the loaded current difficulty is higher.
        if (ES3.KeyExists("ChooseMaxDifficulty-StrongGrow", archivePath))
        {
            int data = ES3.Load<int>("ChooseMaxDifficulty-StrongGrow", archivePath);
            NowChooseMaxDifficultys[0] = Mathf.Max(data, NowDifficultys[0]);
        }
        if (ES3.KeyExists("ChooseMaxDifficulty-Animal", archivePath))
        {
            int data = ES3.Load<int>("ChooseMaxDifficulty-Animal", archivePath);
            NowChooseMaxDifficultys[1] = Mathf.Max(data, NowDifficultys[1]);
        }
        if (ES3.KeyExists("ChooseMaxDifficulty-Blood", archivePath))
        {
            int data = ES3.Load<int>("ChooseMaxDifficulty-Blood", archivePath);
            NowChooseMaxDifficultys[2] = Mathf.Max(data, NowDifficultys[2]);
        }
    }
    #endregion


    //生成所有难度scroll
    private void GenerateDifficulty()
    {
        // Clears an earlier build so a repeated Init does not stack duplicates; explanation labels
        // are in GO_Scrolls too, so they are destroyed as well.
        if (GO_Scrolls == null)
        {
            GO_Scrolls = new List<GameObject>();
        }
        else if (GO_Scrolls.Count > 0)
        {
            foreach (var item in GO_Scrolls)
            {
                Destroy(item);
            }
            GO_Scrolls.Clear();
        }

        GameManager.instance.GetDifficultyLocalization();

        NowPos = BeginPos;
        NowExplainPos = ExpainBeginPos;

        // A blank scroll pads each end of the strip. With BeginPos x 0, Offset 155 and three
        // difficulties, the blanks land at 0 and 620 and the difficulties at 155, 310 and 465.
        Difficulty_Scroll scroll = Instantiate(Prefab_Scroll, Parent);
        GO_Scrolls.Add(scroll.gameObject);
        scroll.Init("", BeginPos);
        NowPos += new Vector2(Offset, 0);

        foreach (var diff in GameManager.instance.DifficultyList)
        {


            Difficulty_Scroll d = Instantiate(Prefab_Scroll, Parent);
            d.Init(diff.ID, NowPos);
            NowPos += new Vector2(Offset, 0);

            //生成解释
            GameObject go = Instantiate(Prefab_Explain, Parent_Expain);
            go.transform.localPosition = NowExplainPos;
            go.GetComponent<TMPro.TextMeshProUGUI>().text = diff.ID + "." + diff.Description;
            NowExplainPos += new Vector2(ExpainOffset, 0);

            GO_Scrolls.Add(go.gameObject);
            GO_Scrolls.Add(d.gameObject);
        }

        scroll = Instantiate(Prefab_Scroll, Parent);
        GO_Scrolls.Add(scroll.gameObject);
        scroll.Init("", NowPos);
    }







    /// <summary>
    /// //修改难度
    /// </summary>
    public void OnLeftButtonClick()
    {
        //超过最下限
        if (NowIndex <= 0)
        {
            // At index 0 the strip rests at x 0, so this nudges it 31 to the right and back over
            // 0.1 seconds without changing the selection.
            if (seq != null && seq.IsActive())
            {
                seq.Kill(false);
            }

            seq = DOTween.Sequence();

            seq.Append(Parent.DOLocalMoveX(31, 0.05f));
            seq.Join(Parent_Expain.DOLocalMoveX(ExpainOffset * 0.2f, 0.05f));
            seq.Append(Parent.DOLocalMoveX(0, 0.05f));
            seq.Join(Parent_Expain.DOLocalMoveX(0, 0.05f));
            return;
        }
        NowIndex--;


        Move();

    }

    /// <summary>
    /// Blocks at the last list index, and in unlock mode also at NowMaxIndex. At the limit it
    /// bounces around the resting spot: with NowIndex 3, Parent goes to -496 and back to -465.
    /// </summary>
    public void OnRightButtonClick()
    {
        //超过最上限
        if (NowIndex >= difficultyNum - 1 || (GameManager.instance.NeedUnlockProcess && NowIndex >= NowMaxIndex))
        {
            if (seq != null && seq.IsActive())
            {
                seq.Kill(false);
            }

            seq = DOTween.Sequence();
            seq.Append(Parent.DOLocalMoveX(-(NowIndex) * 155 - 31, 0.05f));
            seq.Join(Parent_Expain.DOLocalMoveX(-(NowIndex) * ExpainOffset - ExpainOffset * 0.2f, 0.05f));
            seq.Append(Parent.DOLocalMoveX(-(NowIndex) * 155, 0.05f));
            seq.Join(Parent_Expain.DOLocalMoveX(-(NowIndex) * ExpainOffset, 0.05f));
            return;
        }
        GO_NewTip.SetActive(false);
        NowIndex++;
        // This only ever raises the browsed maximum, since moving left never lowers it, and it is
        // saved at once for the current character.
        NowChooseMaxDifficultys[nowCharacterIndex] = Mathf.Max(NowChooseMaxDifficultys[nowCharacterIndex], NowIndex);
        SaveChooseMax(nowCharacterIndex);


        Move();
    }

    /// <summary>
    /// Indices other than 0, 1 and 2 save nothing.
    /// </summary>
    private void SaveChooseMax(int index)
    {
        string archivePath = SaveManager._instance.ArchiveSavePath;
        switch (index)
        {
            case 0:
                ES3.Save("ChooseMaxDifficulty-StrongGrow", NowChooseMaxDifficultys[0], archivePath);
                break;
            case 1:
                ES3.Save("ChooseMaxDifficulty-Animal", NowChooseMaxDifficultys[1], archivePath);
                break;
            case 2:
                ES3.Save("ChooseMaxDifficulty-Blood", NowChooseMaxDifficultys[2], archivePath);
                break;
        }
    }


    /// <summary>
    /// The strip moves a fixed 155 per index, not Offset, while the explanation strip moves
    /// ExpainOffset per index; NowIndex 2 slides Parent to -310 over 0.2 seconds. Killing without
    /// completing lets the new slide start from wherever the old one stopped.
    /// </summary>
    private void Move()
    {
        GameManager.instance.Difficulty = NowIndex;
        SetExplain();
        SFX_Move.Play();

        if (seq != null && seq.IsActive())
        {
            seq.Kill(false);
        }
        seq = DOTween.Sequence();
        seq.Append(Parent.DOLocalMoveX(-(NowIndex) * 155, 0.2f));
        seq.Join(Parent_Expain.DOLocalMoveX(-(NowIndex) * ExpainOffset, 0.2f));



        CheckBorderAndLock();


    }
    /// <summary>
    /// Both arrows are re-enabled on every move; limits are kept by the bounce checks in the click
    /// handlers. The tip turns on when an unlocked difficulty has not been browsed to yet, capped
    /// at 14: passed 4 with browsed 3 gives 3 &lt; 5, so it shows. This method never hides the tip;
    /// OnRightButtonClick does.
    /// </summary>
    private void CheckBorderAndLock()
    {
        GO_Btn_Left.SetActive(true);
        GO_Btn_Right.SetActive(true);
        Btn_Right.interactable = true;

        if (NowChooseMaxDifficultys[nowCharacterIndex] < NowPassMaxDifficultys[nowCharacterIndex] + 1
            && NowChooseMaxDifficultys[nowCharacterIndex] < 14)
        {
            GO_NewTip.SetActive(true);
        }
    }

    /// <summary>
    /// Indices 0 and 1 show only their own entry, labelled -1 and 0. From 2 up, it lists in list
    /// order every entry whose ID is not "-1" or "0" and stops before the entry whose ID text
    /// equals NowIndex. With IDs "-1","0","1","2","3", NowIndex 3 gives lines for 1 and 2. If no ID
    /// matches, all remaining entries are listed.
    /// </summary>
    private void SetExplain()
    {
        if (NowIndex == 0)
        {
            TMP_Explain.text = "-1. " + GameManager.instance.DifficultyList[0].Description;
        }
        else if (NowIndex == 1)
        {
            TMP_Explain.text = "0. " + GameManager.instance.DifficultyList[1].Description;
        }
        else
        {
            TMP_Explain.text = "";
            foreach (var diff in GameManager.instance.DifficultyList)
            {
                if (diff.ID == "-1" || diff.ID == "0")
                {
                    continue;
                }
                if (diff.ID == NowIndex.ToString())
                {
                    return;
                }

                TMP_Explain.text = TMP_Explain.text + diff.ID + ". " + diff.Description + "\n";

            }
        }
    }
}
