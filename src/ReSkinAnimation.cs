/*
 * Swaps each child sprite for the matching frame of the current character, taken from a sprite
 * sheet under Resources.
 */
using UnityEngine;

public class ReSkinAnimation : MonoBehaviour {
	[SerializeField]
	private int characterId;
	[SerializeField]
	private string spriteSheetName = "Atlas";
	private Sprite[] sprites;

	public int CharacterId
	{
		set
		{
			characterId = value;
		}
		get
		{
			return characterId;
		}
	}
    void Start()
    {
        sprites = Resources.LoadAll < Sprite > ("Sprites/" + spriteSheetName);

        // Replaces the serialized id with the saved selection.
        characterId = Statistic.statistic.CurrentHeroId;
    }
    void LateUpdate () {
		SpriteRenderer[]	renderers = GetComponentsInChildren < SpriteRenderer > ();
		for (int i = 0; i < renderers.Length; i++) {
			var		spriteRenderer = renderers [i];
			// For id 2, a frame named Character_0_run becomes Character_2_run; names without
			// Character_0 stay as they are.
			var		spriteName = spriteRenderer.sprite.name.Replace("Character_0", string.Format("Character_{0}", characterId));
			var		toApply = System.Array.Find < Sprite > (sprites, (item) => item.name == spriteName);
			if (toApply != null) {
				spriteRenderer.sprite = toApply;			
			}
		}
	}
}
