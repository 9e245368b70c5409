/*
 * Feeds the camera video background into the wormhole renderers. Update polls until a
 * QCARBehaviour exists, then registers this as its video-background handler, turns off built-in
 * background drawing and creates the texture. From then on, each frame it sets _DarkLevel from the
 * bone scale. Once video info is available, it also sets the width and height multipliers on all
 * child materials. OnVideoBackgroundConfigChanged creates a new empty texture, hands it to
 * QCARRenderer and makes it the main texture of every child renderer's shared material.
 */
using UnityEngine;

public class WormholeTextureUpdater : MonoBehaviour, IVideoBackgroundEventHandler
{
	private Texture2D _texture;
	
	public GameObject WormholeBone;

	private bool _registered;
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!_registered)
		{
			QCARBehaviour qcarBehaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
			
			if (qcarBehaviour)
			{
				qcarBehaviour.RegisterVideoBgEventHandler(this);
				DebugLog.Log("qcarBehaviour VideoBGEventHandler registered");
				_registered = true;
				
				// The video background is not drawn automatically; its texture is shown by the wormhole renderers
				QCARRenderer.Instance.DrawVideoBackground = false;
				
				OnVideoBackgroundConfigChanged();

			}
		}
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer r in renderers)
		{
			// _DarkLevel falls linearly as the bone's x scale grows, starting from 20 at scale 0.
			r.sharedMaterial.SetFloat("_DarkLevel", 20- WormholeBone.transform.localScale.x * 1.5652174f);
		}
		
		if (!QCARRenderer.Instance.IsVideoBackgroundInfoAvailable()) {
		    return;
		}
		QCARRenderer.VideoTextureInfo vti = QCARRenderer.Instance.GetVideoTextureInfo();
		// Fraction of the texture that holds the camera image; for example, a 640×480 image in a
		// 1024×512 texture gives 0.625 and 0.9375.
		float widthMultiplier = (float)vti.imageSize.x / vti.textureSize.x;
		float heightMultiplier = (float)vti.imageSize.y / vti.textureSize.y;
		
		if (vti.textureSize.x == 0 || vti.textureSize.y == 0)
		  return;
		
		foreach (Renderer r in renderers)
		{
		  r.sharedMaterial.SetFloat("_WidthMultiplier", widthMultiplier);
		  r.sharedMaterial.SetFloat("_HeightMultiplier", heightMultiplier);
		}
	}
	
    public void OnVideoBackgroundConfigChanged()
    {
        _texture = new Texture2D(0, 0, TextureFormat.RGB565, false);
        _texture.filterMode = FilterMode.Bilinear;
        _texture.wrapMode = TextureWrapMode.Clamp;

        if (!QCARRenderer.Instance.SetVideoBackgroundTexture(_texture))
        {
            DebugLog.Log("Failed to setVideoBackgroundTexture " + _texture.GetNativeTextureID());
        }
        else
        {
            DebugLog.Log("Successfully setVideoBackgroundTexture " + _texture.GetNativeTextureID());
        }
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer r in renderers)
		{
			// Shared materials are changed, so any other object using these materials shows the
			// video texture as well.
			r.sharedMaterial.mainTexture = _texture;
		}
    }
}
