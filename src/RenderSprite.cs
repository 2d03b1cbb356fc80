using UnityEngine;

public class RenderSprite : MonoBehaviour
{
	public RenderTexture renderTex;
	Texture2D _texture;
	PolygonCollider2D _polygonCollider2D;
	SpriteRenderer _spriteRenderer;
	Sprite _sprite;
	public Rigidbody2D rigidbody;
    // Use this for initialization
    void Start ()
	{
		_texture = new Texture2D(renderTex.width, renderTex.height, TextureFormat.ARGB32, false);
		_sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f,0.5f), 100, 0, SpriteMeshType.Tight, Vector4.zero, false);
		// Create a sprite based on the render texture
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_spriteRenderer.sprite = _sprite;
		_polygonCollider2D = GetComponent<PolygonCollider2D>();
    }
	
	void Update ()
	{
		// Convert the RenderTexture data into a 2D texture for easy use by the sprite renderer
		RenderTexture.active = renderTex;
		// ReadPixels copies from RenderTexture.active, so it must be set first; Apply uploads the
		// copy to the GPU.
		_texture.ReadPixels(new Rect(0, 0, _texture.width, _texture.height), 0, 0);
		_texture.Apply();
		RenderTexture.active = null;
		
		// Generate a collision shape matching the rendered output
		Destroy(_polygonCollider2D);
		// A newly added PolygonCollider2D takes its shape from the current sprite, so the collider
		// follows each rendered frame.
		_polygonCollider2D = gameObject.AddComponent<PolygonCollider2D>();
		rigidbody.mass = 5;
	}
}
