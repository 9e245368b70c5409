// Stand-in for NGUI's RealTime: deltaTime is the frame time unaffected by Time.timeScale.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
