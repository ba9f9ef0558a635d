using UnityEngine;

/// <summary>
/// A pooled ground block: the pack's top sprite, whose width is the block's width, over its bottom.
/// </summary>
public class Block : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer topRenderer;
	[SerializeField]
	private SpriteRenderer bottomRenderer;

	public void SetSprite(SpritePack pack)
	{
		topRenderer.sprite = pack.SpriteTop;
		bottomRenderer.sprite = pack.SpriteBot;
	}

	public Sprite GetTopSprite()
	{
		return topRenderer.sprite;
	}
}
