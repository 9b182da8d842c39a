// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: the UI text (a Graphic); all its behaviour is TMP_Text's.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
