// Stand-in for TextPic (Unity UI Extensions): a Text that shows inline pictures; the game only checks it is there.
namespace UnityEngine.UI
{
	public class TextPic : Text { }
}
