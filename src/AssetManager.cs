/*
 * The scene's shared art by name: sprites, materials, textures, effect prefabs and the star
 * prefabs. Each lookup searches the lists set in the inspector first. A name that is not listed
 * gets a blank asset of that name, kept in the list for later lookups. A prefab made that way
 * carries the component its users take from it (and a blank sprite for a star or a dragon part).
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

public class AssetManager : MonoBehaviour {

	private static AssetManager _instance;
	public static AssetManager Instance {
		get { return _instance; }
	}

	public List<Sprite> sprites;
	public List<Material> materials;
	public List<Texture2D> textures;
	public List<GameObject> prefabs;
	public List<GameObject> starPrefabs;

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
	}

	void OnDestroy() {
		if (_instance == this) {
			_instance = null;
		}
	}

	public Sprite GetSprite(string name) {
		Sprite sprite = Find(sprites, name);
		if (sprite == null) {
			sprite = new Sprite();
			sprite.name = name;
			sprites.Add(sprite);
		}
		return sprite;
	}

	public Material GetMaterial(string name) {
		Material material = Find(materials, name);
		if (material == null) {
			material = new Material();
			material.name = name;
			materials.Add(material);
		}
		return material;
	}

	public Texture2D GetTexture2D(string name) {
		Texture2D texture = Find(textures, name);
		if (texture == null) {
			texture = new Texture2D(64, 64);
			texture.name = name;
			textures.Add(texture);
		}
		return texture;
	}

	/// <summary>
	/// Returns a prefab, which callers instantiate.
	/// </summary>
	public GameObject GetGameObject(string name) {
		GameObject prefab = Find(prefabs, name);
		if (prefab == null) {
			prefab = Engine.CreatePrefab(name);
			switch (name) {
			case "Collected Energy Use":
				prefab.AddComponent<SpriteRenderer>().sprite = GetSprite("Energy Icon");
				prefab.AddComponent<CollectedEnergyUse>();
				break;
			case "Shape Regeneration Fx":
				prefab.AddComponent<ShapeRegeneraionFx>();
				break;
			case "Doom Star Explosion":
				prefab.AddComponent<DoomStarExplosionHelper>();
				break;
			case "Tutorial Ninja Mode":
				prefab.AddComponent<TutorialMapNinjaMode>();
				break;
			case "Power Up Ice Block":
				BuildIceBlock(prefab);
				break;
			case "Iron Obstacle":
				AddObstacle<IronObstacle>(prefab);
				break;
			case "FlatIron Obstacle":
				AddObstacle<Obstacle>(prefab);
				break;
			case "Wood Obstacle":
				AddObstacle<WoodObstacle>(prefab);
				break;
			case "Iron Edge":
				AddObstacle<IronEdge>(prefab);
				break;
			case "Death Stick":
				DeathStick stick = AddObstacle<DeathStick>(prefab);
				stick.fireMaterial = GetMaterial("Fire");
				stick.fireAnimPrefab = GetGameObject("Death Stick Fire");
				break;
			case "Death Ring":
				DeathRing ring = prefab.AddComponent<DeathRing>();
				GameObject tube = Child(prefab, "Ring");
				tube.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial("Death Ring");
				ring.ring = tube.AddComponent<PrimitivesPro.GameObjects.Tube>();
				ring.shatter = tube.AddComponent<ShatterTool>();
				ring.fireMaterial = GetMaterial("Fire");
				ring.fireAnimPrefab = GetGameObject("Death Ring Fire");
				break;
			case "Death Ring Fire":
				prefab.AddComponent<ParticleSystem>();
				prefab.AddComponent<FireDeathRingAnimation>();
				break;
			case "Death Stick Fire":
				prefab.AddComponent<ParticleSystem>();
				prefab.AddComponent<FireObstacleAnimation>();
				break;
			case "Dragon Body":
			case "Dragon Tail":
				prefab.AddComponent<SpriteRenderer>().sprite = GetSprite(name);
				prefab.AddComponent<DragonChild>();
				break;
			case "Dragon":
				prefab.AddComponent<SpriteRenderer>().sprite = GetSprite(name);
				Dragon dragon = prefab.AddComponent<Dragon>();
				dragon.prefabBody = GetGameObject("Dragon Body");
				dragon.prefabTail = GetGameObject("Dragon Tail");
				break;
			case "Bonus":
				prefab.AddComponent<SpriteRenderer>();
				prefab.AddComponent<BoxCollider2D>().size = Vector2.one;
				prefab.AddComponent<Bonus>();
				break;
			case "Buddha Bonus Warning":
				prefab.AddComponent<BuddhaBonusWarning>().material = GetMaterial(name);
				break;
			case "Buddha Fx":
				// BuddhaFx emits the particles itself
				ParticleSystem.EmissionModule emission = prefab.AddComponent<ParticleSystem>().emission;
				emission.enabled = false;
				prefab.AddComponent<BuddhaFx>();
				break;
			case "Power Up Hud Timer":
				BuildHudTimer(prefab);
				break;
			case "Power Up Hud Counter":
				PowerUpHudCounter counter = prefab.AddComponent<PowerUpHudCounter>();
				counter.icon = Child(prefab, "Icon").AddComponent<SpriteRenderer>();
				counter.countLabel = Child(prefab, "Count").AddComponent<TextMeshPro>();
				break;
			case "Shield Counter Info":
				prefab.AddComponent<ShieldCounterInfo>().label = Child(prefab, "Label").AddComponent<TextMeshPro>();
				break;
			}
			prefabs.Add(prefab);
		}
		return prefab;
	}

	public GameObject GetStarPrefab(Star.StarType type) {
		string name = type + " Star";
		GameObject prefab = Find(starPrefabs, name);
		if (prefab == null) {
			prefab = Engine.CreatePrefab(name);
			prefab.AddComponent<SpriteRenderer>().sprite = GetSprite(name);
			switch (type) {
			case Star.StarType.Big:
				prefab.AddComponent<BigStar>();
				break;
			case Star.StarType.Bamboo:
				BambooStar bamboo = prefab.AddComponent<BambooStar>();
				SetSerialized(bamboo, "shatter", Shatterable(prefab, "Bamboo Body"));
				SetSerialized(bamboo, "ropeShatter", Shatterable(prefab, "Bamboo Rope"));
				SetSerialized(bamboo, "soundSlash", Clip("Bamboo Slash"));
				break;
			case Star.StarType.Comet:
				prefab.AddComponent<Comet>();
				break;
			case Star.StarType.CometChild:
				prefab.AddComponent<CometChild>();
				break;
			case Star.StarType.Doom:
				DoomStar doom = prefab.AddComponent<DoomStar>();
				doom.glowPlane = Glow(prefab, "Glow Plane").AddComponent<GlowPlane>();
				doom.glowLight = Glow(prefab, "Glow Light");
				SetSerialized(doom, "soundBeep", Clip("Doom Star Beep"));
				SetSerialized(doom, "soundExplode", Clip("Doom Star Explode"));
				break;
			case Star.StarType.DoomChild:
				prefab.AddComponent<DoomChildStar>();
				break;
			default:
				prefab.AddComponent<Star>();
				break;
			}
			starPrefabs.Add(prefab);
		}
		return prefab;
	}

	/// <summary>
	/// The ice block is a cube drawn around the frozen star, with a crack sprite in front, pieces
	/// to throw when it breaks and its sounds.
	/// </summary>
	void BuildIceBlock(GameObject prefab) {
		prefab.AddComponent<GameSoundPlayer>();
		PowerUpIceBlock ice = prefab.AddComponent<PowerUpIceBlock>();

		Mesh cube = new Mesh();
		cube.name = "Ice Cube";
		cube.bounds = new Bounds(Vector3.zero, new Vector3(0.8f, 0.8f, 0.8f));

		GameObject block = Child(prefab, "Ice Block");
		block.AddComponent<MeshFilter>().sharedMesh = cube;
		block.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial("Ice");
		ice.iceBlock = block.transform;
		ice.shatter = Child(prefab, "Shatter").AddComponent<SpriteRenderer>();

		GameObject piece = GetGameObject("Ice Piece");
		if (piece.GetComponent<MeshRenderer>() == null) {
			piece.AddComponent<MeshFilter>().sharedMesh = cube;
			piece.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial("Ice");
		}
		ice.explodePieces = new GameObject[] { piece };
		ice.explodeSmokePrefab = GetGameObject("Ice Explode Smoke");
		ice.shatterSprites = new Sprite[] { GetSprite("Ice Shatter 1"), GetSprite("Ice Shatter 2"), GetSprite("Ice Shatter 3") };
		ice.soundFreeze = Clip("Ice Freeze");
		ice.soundCrack = Clip("Ice Crack");
		ice.soundExplode = Clip("Ice Explode");
	}

	/// <summary>
	/// A part of a star that a ShatterTool splits into falling pieces.
	/// </summary>
	ShatterTool Shatterable(GameObject parent, string name) {
		GameObject go = Child(parent, name);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		go.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial(name);
		ShatterTool tool = go.AddComponent<ShatterTool>();
		tool.SendPostSplitMessage = true;
		return tool;
	}

	/// <summary>
	/// A glow quad of the doom star, hidden until the star beeps.
	/// </summary>
	GameObject Glow(GameObject parent, string name) {
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// The HUD timer of a power-up: its icon, its ring of progress, its looping sound and the animator
	/// whose disappear clip tells the timer it is gone.
	/// </summary>
	void BuildHudTimer(GameObject prefab) {
		prefab.AddComponent<AudioSource>();
		prefab.AddComponent<Animator>().AddClipEvents("Disappear", "OnDisapearAnimDidFinish");
		PowerUpHudTimer timer = prefab.AddComponent<PowerUpHudTimer>();
		timer.icon = Child(prefab, "Icon").AddComponent<SpriteRenderer>();
		GameObject progress = Child(prefab, "Progress");
		progress.AddComponent<MeshFilter>();
		progress.AddComponent<MeshRenderer>().sharedMaterial = GetMaterial("Power Up Timer");
		timer.progress = progress.AddComponent<BuildCircleMesh>();
	}

	/// <summary>
	/// Sets a private serialized field, as the prefab's file would.
	/// </summary>
	static void SetSerialized(Component component, string field, object value) {
		component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
	}

	/// <summary>
	/// An obstacle's shape with its mesh settings, and the obstacle's own component.
	/// </summary>
	static T AddObstacle<T>(GameObject prefab) where T : Component {
		prefab.AddComponent<ObstacleShape>().meshSettings = new MeshCreatorSettings();
		return prefab.AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static AudioClip Clip(string name) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	static T Find<T>(List<T> list, string name) where T : Object {
		foreach (T item in list) {
			if (item != null && item.name == name) {
				return item;
			}
		}
		return null;
	}
}
