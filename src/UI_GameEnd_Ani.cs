/*
 * On every enable, shrinks the logo to zero scale over LogoTime with AniEase and then loads the
 * Scene_End scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class UI_GameEnd_Ani : MonoBehaviour
{
    public Transform Logo;
    public float LogoTime;
    public Ease AniEase;

    private void OnEnable()
    {
        Logo.DOScale(Vector3.zero, LogoTime).SetEase(AniEase).OnComplete(() =>
        {
            SceneManager.LoadScene("Scene_End");
        });
    }
}
