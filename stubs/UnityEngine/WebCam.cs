// Stand-in for Unity 4's WebCamTexture.devices and WebCamDevice: the cameras the host declares (Host.WebCamDevices).
namespace UnityEngine
{
	public struct WebCamDevice
	{
		public WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
		public string name { get; }
		public bool isFrontFacing { get; }
	}

	public class WebCamTexture : Texture
	{
		public static WebCamDevice[] devices { get { return Host.WebCamDevices.ToArray(); } }
	}
}
