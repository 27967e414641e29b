using UnityEngine;

namespace AREyeMao
{
	/// <summary>
	/// 模糊: the blur under the loading screen is drawn by the renderer; removing this ends it.
	/// </summary>
	public class BlurCommand : MonoBehaviour
	{
	}
}
