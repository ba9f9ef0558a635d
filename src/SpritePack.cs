/*
 * Holds a pair of sprites, one for the top and one for the bottom.
 */
using UnityEngine;

public class SpritePack
{
    public Sprite SpriteTop { set; get; }
    public Sprite SpriteBot { set; get; }
}
