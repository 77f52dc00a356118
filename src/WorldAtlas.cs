/*
 * An atlas whose static Instance is set by whichever one wakes last.
 */
using UnityEngine;

public class WorldAtlas : GenericAtlas {

	public static WorldAtlas Instance = null;

	public WorldAtlas() {
	}

	void Awake()
	{
		Instance = this;
	}

}
