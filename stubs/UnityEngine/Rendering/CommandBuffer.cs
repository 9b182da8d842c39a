// Stand-in for Unity's UnityEngine.Rendering.CommandBuffer: a list of rendering commands (none are recorded; the
// code only declares one).
namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
    }
}
