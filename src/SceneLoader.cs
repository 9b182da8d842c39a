/*
 * Shows a loading screen that preloads character sprites and then loads sceneName behind a paced
 * progress bar. OnEnable starts loading at once unless the save asks for the guide, in which case
 * the tip's button starts it. The coroutine activates the scene only after the bar reaches 1 and
 * FinishDelay has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Threading.Tasks;

public class SceneLoader : MonoBehaviour
{
    public Slider Progress;
    public string sceneName;
    /// <summary>
    /// Progress units per second for the first stretch of the bar; for example, Speed 0.5 reaches
    /// 0.9 after 1.8 s.
    /// </summary>
    public float Speed;
    public float FinishDelay;
    public RectTransform Chicken;
    public float ChickenMinX;
    public float ChickenMaxX;
    private float fakeProgress = 0f;
    public GameObject LearnTip;
    public Button Btn_NoLearn;

    public int CharacterIndex = 0;
    public GameObject GO_NewGameText;
    public GameObject GO_LoadText;

    #region 皮肤
    [Header("袋子皮肤")]
    public SkinDisplay SkinDisplay;
    #endregion

    private void Awake()
    {
        Chicken.GetComponent<Animator>().Play("Walk");
    }

    private void OnEnable()
    {
        if (ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath).NeedGuide)
        {
            LearnTip.SetActive(true);
            Btn_NoLearn.onClick.AddListener(() =>
            {
                BeginLoad();
                // Reloads Info from the save file, clears NeedGuide so the tip is skipped next
                // time, and writes it back.
                ArchiveInfo I = ES3.Load<ArchiveInfo>("Info", SaveManager._instance.ArchiveSavePath);
                I.NeedGuide = false;
                ES3.Save<ArchiveInfo>("Info", I, SaveManager._instance.ArchiveSavePath);
                LearnTip.SetActive(false);
            });
        }
        else 
        {
            BeginLoad();
        }
    }

    private void BeginLoad()
    {
        GO_NewGameText.SetActive(!SaveManager._instance.NeedLoad);
        GO_LoadText.SetActive(SaveManager._instance.NeedLoad);
        GameManager.instance.BagSkinName = SkinDisplay.GetRandomBagSkinInFavorite();
        StartCoroutine(LoadSceneSmoothly());
    }
    public void UpdateChickenPos(float value)
    {
        // Mathf.Lerp clamps value to 0–1, so the icon never leaves the ChickenMinX–ChickenMaxX
        // range.
        Chicken.anchoredPosition = new Vector2(Mathf.Lerp(ChickenMinX, ChickenMaxX, value), Chicken.anchoredPosition.y);
    }
    IEnumerator LoadSceneSmoothly()
    {
        // 立即爆图
        Task addressablesTask = AddressableAssetManager.instance.LoadSpritesByLabels(new string[] { "Character-" + GameManager.instance.GenreStr[CharacterIndex], "Character-All" }, true);
        while (!addressablesTask.IsCompleted)
        {
            yield return null; // 等待异步操作完成
        }
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName); // 开始加载场景
        async.allowSceneActivation = false; // 注意这句
        while (fakeProgress < 0.9f)
        {
            fakeProgress += Time.deltaTime * Speed;
            Progress.value = fakeProgress;
            yield return null;
        }
        // While activation is held back, Unity stops async.progress at 0.9, so this waits for the
        // real load to finish before the bar completes.
        while (async.progress < 0.9f) { yield return null; }
        while (Progress.value < 1f)
        {
            // The last tenth moves at two thirds of Speed; with Speed 0.5 that takes about 0.3 s.
            fakeProgress += Time.deltaTime * Speed * 2f / 3f;
            Progress.value = fakeProgress;
            yield return null;
        }

        yield return new WaitForSeconds(FinishDelay);
        async.allowSceneActivation = true;
    }
}
