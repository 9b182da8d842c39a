/*
 * A MonoBehaviour whose Start and Update methods perform no work.
 */
using Common;
using System.Security.Cryptography;
using UnityEngine;


public class Test_AES : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
