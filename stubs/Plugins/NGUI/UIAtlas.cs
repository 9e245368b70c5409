// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite names its sprite in (only its identity is kept).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
