using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class DisplayManager : MonoBehaviour
{
    [HideInInspector] public static DisplayManager instance;

    //Components   
    public Disp_PostProcess GamePostPorcess;  //게임화면 포스트프로세싱
    public List<Disp_PostProcess> PostProcessList; //기타 UI들 튀어나올때 올라와이하는 포스트프로세싱

    public float ChangeDuration;    //포스트프로세싱 화면 바뀔때 ( 강화 확인 화면 , 추방자 화면 )

    //Scanlines
    public ScanlinesEffect MainCameraScanlines;  //메인카메라의 Scanlines 컴포넌트 참조

    Dictionary<string, Disp_PostProcess> _postProcessDictionary; //포스트 프로세싱이 문자열과 매치되는 딕셔너리
    Disp_PostProcess _nowPostProcess;  //현재 포스트 프로세싱 상태 참조


    //트윈
    Tweener tweener_CameraScanlines;
    private void Awake()
    {
        instance = this;
        InitDictionary();
    }

    private void InitDictionary()
    {
        _postProcessDictionary = new Dictionary<string, Disp_PostProcess>();

        foreach (var disp in PostProcessList)
        {
            // Add throws on a duplicate Name.
            _postProcessDictionary.Add(disp.Name, disp);
        }
    }

    
    public void ChangePostProcess(string name, float goal)
    {

        // "Game" is handled apart from the dictionary, so it never goes through the priority check
        // and always fades any current overlay to 0.
        if (name == "Game")  //게임
        {


            GamePostPorcess.Fade(goal, ChangeDuration); //게임화면 변화
            SetMainCameraScanlineIntensity(GamePostPorcess.ScanlineIntensity);

            if (_nowPostProcess != null)
            {
                _nowPostProcess.Fade(0, ChangeDuration);
            }
        }
        
        else
        {

            //만약에 지금 뭔가가 켜져서
            if (_nowPostProcess !=null)
            {
                //그러면 비교해서 우선순위가 낮으면 return
                if (_postProcessDictionary[name].Priority < _nowPostProcess.Priority)
                    return;
            }

            // An overlay of equal or higher priority replaces the current one, but the old one is
            // not faded out here; a name missing from PostProcessList throws KeyNotFoundException.
            _nowPostProcess = _postProcessDictionary[name];  //최신화

            SetMainCameraScanlineIntensity(_nowPostProcess.ScanlineIntensity); //스캔라인 최신화
            _nowPostProcess.Fade(goal, ChangeDuration); //어떤 포스트 프로세싱
     
        }




    }

    //카메라 Scanline 세기 최신화
    private void SetMainCameraScanlineIntensity(float intensity)
    {
        // Killing the running scanline tween first keeps two tweens from writing scanlineIntensity
        // at once; without it an older, longer fade could overwrite the new target.
        if (tweener_CameraScanlines != null && tweener_CameraScanlines.IsActive())
        {
            tweener_CameraScanlines.Kill();
        }

        tweener_CameraScanlines =
                DOTween.To(() => MainCameraScanlines.scanlineIntensity, x => MainCameraScanlines.scanlineIntensity = x, intensity, ChangeDuration);

    }

    public void CancelPostProcess(string name)
    {
        if (_nowPostProcess == null)
        {
            return;
        }

        //만약에 현재 켜지고 있는 포스트 프로세싱이랑 들어온 포스트 프로세싱이 같으면
        if (_nowPostProcess.Name == name)
        {
            // _nowPostProcess is cleared after fading, so a later overlay of any priority can show.
            _nowPostProcess.Fade(0, ChangeDuration);
            _nowPostProcess = null;
        }
    }

}
