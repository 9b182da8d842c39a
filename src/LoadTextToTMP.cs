/*
 * On every enable, reads fileName plus .txt from StreamingAssets into the text component. If the
 * file is missing, it logs an error and leaves the text unchanged.
 */
using UnityEngine;
using TMPro;
using System.IO;

public class LoadTextToTMP : MonoBehaviour
{
    public string fileName = "example"; // 不要加 .txt，方便动态拼接
    public TextMeshProUGUI textComponent;

    void OnEnable()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName + ".txt");

        if (File.Exists(filePath))
        {
            string fileContents = File.ReadAllText(filePath);
            textComponent.text = fileContents;
        }
        else
        {
            Debug.LogError("找不到文件: " + filePath);
        }
    }
}
