// Stand-in for 2D Toolkit's sprite: it keeps its colour and the name of the sprite it shows.
using UnityEngine;

public class tk2dSprite : Component
{
	public Color color;
	public string spriteName;

	public void SetSprite(string name)
	{
		spriteName = name;
	}
}
