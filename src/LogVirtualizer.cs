using UnityEngine;

/// <summary>
/// The scroll view of the in-run log (RecordManager.Log). RecordManager only keeps a reference to
/// it and hands it no lines, so it has nothing to do here.
/// </summary>
public class LogVirtualizer : MonoBehaviour
{
}
