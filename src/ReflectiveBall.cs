using UnityEngine;

/// <summary>
/// Renders the scene around this object into a cubemap and sets it as the "_Cube" texture of the
/// shared material, so that material shows a reflection from this ball's position.
/// </summary>
public class ReflectiveBall : MonoBehaviour {
	public Material _cameraSkyMap;
	public int cubeMapFaceSize = 32; // size of the rendered cubemap faces (rendered every frame)
	public float nearClip = 0.05f;
	public float farClip = 3;

	private bool				threeFacesPerFrame = false;

	// The GameObject and the Camera are created at runtime
	private GameObject			_cubeMapCameraGO;
	private Camera				_cubeMapCamera;
	private RenderTexture		_cubeMapRT;

	void Start() {
		// setup gameobject
		_cubeMapCameraGO = new GameObject("sphereReflectionCamera");
		_cubeMapCamera = _cubeMapCameraGO.AddComponent<Camera>();
		_cubeMapCamera.farClipPlane = farClip;
		_cubeMapCamera.nearClipPlane = nearClip;
		// The camera is disabled so it renders only through RenderToCubemap, never as a normal
		// scene camera.
		_cubeMapCamera.enabled = false;
		// Objects on the "Friend" layer never appear in the reflection.
		_cubeMapCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Friend"));
		_cubeMapCamera.backgroundColor = Color.black;
		_cubeMapCamera.clearFlags = CameraClearFlags.SolidColor;

		_cubeMapCamera.renderingPath = RenderingPath.UsePlayerSettings;

		if( _cameraSkyMap != null ) {
			_cubeMapCamera.clearFlags = CameraClearFlags.Skybox;
			Skybox skyBox = _cubeMapCamera.gameObject.AddComponent<Skybox>();
			skyBox.material = _cameraSkyMap;
		}

		_cubeMapRT = new RenderTexture(cubeMapFaceSize, cubeMapFaceSize, 16);
		_cubeMapRT.generateMips = false;

		_cubeMapRT.isCubemap = true;

		// Because this is the shared material, every renderer that uses it shows this ball's
		// cubemap.
		renderer.sharedMaterial.SetTexture("_Cube", _cubeMapRT);
	}

	void OnDestroy() {
		// The camera object and the render texture were made at runtime, so they go with the ball.
		Destroy(_cubeMapCameraGO);
		Destroy(_cubeMapRT);
	}

	/// <summary>
	/// Late update we update the cube map position and the faces that need updating
	/// </summary>
	void LateUpdate() {
		if( threeFacesPerFrame ) {
			// Renders faces i, i+2 and i+4 modulo 6. For example, frame 7 gives faces 1, 3 and 5
			// (mask 42), so every face refreshes every two frames.
			int faceMask =  ( 1 << Time.frameCount % 6 ) | ( 1 << ( Time.frameCount + 2 ) % 6 ) | ( 1 << ( Time.frameCount + 4 ) % 6 );
			UpdateCubemap( faceMask );
		} else {
			UpdateCubemap( 63 ); // all six faces
		}
	}
	
	/// <summary>
	/// Update the cubemap (given by the face mask) by rendering from the camera position to the faces
	/// </summary>
	/// <param name='faceMask'>
	/// Face mask.
	/// </param>
	void UpdateCubemap( int faceMask ) {
		// position the camera
		_cubeMapCamera.transform.position = transform.position;
		
		// Render to the cubemap
		_cubeMapCamera.RenderToCubemap( _cubeMapRT, faceMask );
	}
}
