/*
 * Puts the minimap texture for the current circuit on this renderer. RaceLoader.numberOfRace
 * counts from 1, so circuit 1 uses mapTextures[0].
 */
using UnityEngine;

public class MapTextureSelecter : MonoBehaviour
{
	RaceManager raceManager;
	[SerializeField]
	Texture[] mapTextures;

	Material mapMaterial;
	[SerializeField]
	[Range(1 , 15)]
	int numberOfCircuit = 1;

	void Awake ()
	{
		numberOfCircuit = RaceLoader.numberOfRace;
		mapMaterial = GetComponent<Renderer> ().material;
		mapMaterial.mainTexture = mapTextures [numberOfCircuit - 1];
	}
}
