/*
 * Plays background music through FMOD Studio event instances and cross-fades between tracks over a
 * given time. ChangeBGM ignores a request whose event GUID matches the track that last finished
 * fading in. It stops any crossfade still running and releases that crossfade's incoming instance,
 * then starts the CrossfadeTo coroutine. The coroutine owns nextBGM while it runs and moves it
 * into currentBGM and currentEvent only when the fade ends.
 */
using UnityEngine;

using FMOD.Studio;
using FMODUnity;

public class BGMManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake up; any later copy destroys its whole GameObject.
    /// </summary>
    public static BGMManager instance;

    // 当前播放的 BGM 实例：两个用于淡入淡出
    private EventInstance currentBGM;
    private EventInstance nextBGM;
    // 用于记录当前播放的 BGM（用于判断相同 BGM）
    private EventReference currentEvent;
    // 协程句柄
    private Coroutine crossfadeCoroutine;

    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 切换到新的 BGM，有淡入淡出过渡
    /// </summary>
    /// <param name="newBGM">新曲目 EventReference</param>
    /// <param name="fadeTime">过渡用时（秒）</param>
    public void ChangeBGM(EventReference newBGM, float fadeTime = 2f) {
        // 如果要播放的曲目和当前一样，则不重复处理
        if (newBGM.Guid == currentEvent.Guid)
            return;

        // 如果正在执行上一次的淡入淡出，则先停止该协程
        if (crossfadeCoroutine != null) {
            // Only the incoming instance is torn down here; currentBGM stays valid and the next
            // coroutine fades it again.
            StopCoroutine(crossfadeCoroutine);
            if (nextBGM.isValid()) {
                nextBGM.stop(STOP_MODE.IMMEDIATE);
                nextBGM.release();
                // Resetting to default makes isValid false, so later checks skip the released
                // handle.
                nextBGM = default;
            }
        }

        // 启动新的淡入淡出协程
        crossfadeCoroutine = StartCoroutine(CrossfadeTo(newBGM, fadeTime));
    }

    private System.Collections.IEnumerator CrossfadeTo(EventReference newBGM, float fadeTime) {
        // 1. 创建新曲目实例，并以 0 音量启动
        nextBGM = RuntimeManager.CreateInstance(newBGM);
        nextBGM.start();
        nextBGM.setVolume(0f);

        float timer = 0f;
        // 当前曲目初始音量
        float currentVolume = 1f;

        // 2. 在 fadeTime 内，逐步调节两曲音量
        while (timer < fadeTime) {
            timer += Time.deltaTime;
            // factor grows from 0 towards 1; with fadeTime 2 and 0.5-second frames it goes 0.25,
            // 0.5, 0.75, 1.0. Mathf.Lerp clamps any overshoot on the last frame.
            float factor = timer / fadeTime;

            // 当前曲目音量线性减小
            if (currentBGM.isValid())
                currentBGM.setVolume(Mathf.Lerp(currentVolume, 0f, factor));

            // 新曲目音量线性增加
            nextBGM.setVolume(Mathf.Lerp(0f, 1f, factor));

            yield return null;
        }

        // 3. 过渡结束，停止并释放老曲目的实例
        if (currentBGM.isValid()) {
            // ALLOWFADEOUT lets the event's own fade-out play, and release frees the instance once
            // it has stopped.
            currentBGM.stop(STOP_MODE.ALLOWFADEOUT);
            currentBGM.release();
        }

        // 4. 将新曲目作为当前 BGM 保存下来
        currentBGM = nextBGM;
        currentEvent = newBGM;
        nextBGM = default; // 重置
    }
}
