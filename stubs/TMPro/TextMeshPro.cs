// Stand-in for TextMesh Pro's TMPro.TextMeshPro: the world-space text; all its behaviour is TMP_Text's.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
