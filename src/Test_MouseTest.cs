/*
 * Debug helpers for input and randomness. Every frame it casts a ray from the mouse into the 2D
 * physics world and, when NeedDebug is set, logs the collider hit. Pressing C logs every UI object
 * the EventSystem finds under the cursor. Buttons print CommonFunc random values, copy a file's
 * bytes to a new file, write random numbers to a CSV and load the localization test scene.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NaughtyAttributes;
using Common;

public class Test_MouseTest : MonoBehaviour
{
    /// <summary>
    /// Gates only the log; the physics raycast runs every frame either way.
    /// </summary>
    public bool NeedDebug;
    private void Update()
    {
        // 获取鼠标位置并转换为射线
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // 进行射线检测
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);

        // 如果有碰撞
        if (hit.collider != null && NeedDebug)
        {
            Debug.Log("[MouseTest] Hit " + hit.collider.name);
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            // A fresh PointerEventData at the mouse position lets RaycastAll report every UI hit
            // there, not just the topmost one.
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);

            Debug.Log("Raycast Results:");
            foreach (RaycastResult res in results)
            {
                Debug.Log(res.gameObject.name);
            }
        }
    }
    [Button]
    public void TestRandom()
    {
        Debug.Log(CommonFunc.RandomInt(0, 100));
    }
    [Button]
    public void TestPeekRandom()
    {
        // Uses the same 0–100 arguments as TestRandom, so the two outputs can be compared side by
        // side.
        Debug.Log(CommonFunc.PeekRandomInt(0, 100));
    }
    [Button]
    public void TestBi()
    {
        // 指定PSD文件路径和输出BIN文件路径
        string psdPath = "F:\\选职业.Ok.psd";  // PSD 文件路径
        string binPath = "F:\\output.bin";     // 转换后保存的 BIN 文件路径

        // The bytes are copied unchanged, so the .bin file is an identical copy; any IO exception
        // is caught and only printed.
        try
        {
            // 读取PSD文件
            byte[] psdBytes = File.ReadAllBytes(psdPath);

            // 将文件内容写入BIN文件
            File.WriteAllBytes(binPath, psdBytes);

            Console.WriteLine("PSD 文件已成功转换为 BIN 文件！");
        }
        catch (Exception ex)
        {
            Console.WriteLine("发生错误: " + ex.Message);
        }
    }

    /// <summary>
    /// Writes a header and rows numbered 1 to 100 to RandomNumbers.csv, a relative path, replacing
    /// any existing file.
    /// </summary>
    [Button]
    public static void Test()
    {
        // 输出CSV文件名
        string outputCsvFile = "RandomNumbers.csv";

        // 创建CSV文件并写入表头

        using (StreamWriter writer = new StreamWriter(outputCsvFile))
        {
            // 写入表头
            writer.WriteLine("Index,Random Number");
            // 生成100行随机数
            for (int i = 0; i < 100; i++)
            {
                // 写入CSV数据
                writer.WriteLine($"{i + 1},{CommonFunc.RandomInt(0, 100)}");
            }
        }

        Console.WriteLine($"CSV文件已生成: {outputCsvFile}");
    }
    [Button]
    public void InLocalizationTestScene()
    {
        // The scene is loaded by name, so it must be in the build's scene list.
        SceneManager.LoadScene("Scene_LocalizationTest");
    }
}
