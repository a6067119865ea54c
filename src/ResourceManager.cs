/*
 * Loads prefabs from the Resources game and UI folders by name and instantiates them.
 * LoadEquipPrep is the exception: it returns the prefab asset itself without instantiating it.
 */
using UnityEngine;

public class ResourceManager : MonoBehaviour 
{
	public const string pathGamePref = "prefeb/game/";
	public const string pathUiPref = "prefeb/UI/";	

	static GameObject CreatePreb(string path)
	{
		Object prefeb = Resources.Load(path, typeof(GameObject));
		return Instantiate(prefeb) as GameObject;
	}

	public static GameObject CreateEquip(string equipName)
	{
		string path = pathGamePref+equipName;
		return CreatePreb(path);
	}

	public static GameObject LoadEquipPrep(string path)
	{
		string pathPrf = pathGamePref + path;
        // The as cast gives null when nothing at that path loads as a GameObject.
        GameObject gmo = Resources.Load(pathPrf, typeof(GameObject))as GameObject;
        return gmo;
	}

	public static GameObject CreateGameObj(string resName)
	{
		string path = pathGamePref+resName;
		return CreatePreb(path);
	}

	public static GameObject CreateUiObj(string resName)
	{
		string path = pathUiPref+resName;
		return CreatePreb(path);
		
	}
}
