// Stand-in for TextMesh Pro (TMPro): a UI text with its string and font; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
        public TextMeshProFont font { get; set; }
    }

    public class TextMeshProFont : UnityEngine.Object
    {
    }
}
