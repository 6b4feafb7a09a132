// Stand-in for CenterOnChild (a scroll-list helper): centres the list on a child; it only records the index here.
namespace UnityEngine.UI
{
	public class CenterOnChild : MonoBehaviour
	{
		public int CenterIndex { get; private set; }

		public void SetCenterPosition(int index) { CenterIndex = index; }
	}
}
