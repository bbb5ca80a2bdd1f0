// Stand-in for Unity UI's Slider (UnityEngine.UI), which no registry serves: the value is kept
// between 0 and maxValue; nothing is drawn.
namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		float _value;
		public float maxValue = 1;
		public float value { get { return _value; } set { _value = Mathf.Clamp(value, 0, maxValue); } }
	}
}
