// Stand-in for Unity 4's Light: keeps its settings, lights nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f, range = 10f;
		public Color color = Color.white;
	}
}
