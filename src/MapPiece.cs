/*
 * Builds one map piece from a prefab, optionally after loading a comma-separated list of sprites
 * from Resources one at a time through a chain of coroutines. Init must run before Load. Load
 * either starts the chain (LoadSprite, then LoadNextSprite, then the next LoadSprite) or builds at
 * once through SetPiece, which instantiates the prefab and then collects its daylight and darkness
 * effects. Unload tears the piece down now, or during a load sets willUnload so the chain forces
 * the unload when its current request finishes. The _isReady and _isLoading flags gate Load,
 * Unload and SetDarknessMode.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Pairs a prefab with a comma-separated sprite name string, the same two values MapPiece.Init
/// takes.
/// </summary>
[System.Serializable]
public struct MapPieceItem
{
    public GameObject prefab;
    public string spriteNames;

    public MapPieceItem(GameObject prefab, string spriteNames)
    {
        this.prefab = prefab;
        this.spriteNames = spriteNames;
    }
}

public class MapPiece : MonoBehaviour
{
    private Map map;
    private GameObject container;

    private string[] spritesToLoad;
    private GameObject prefab;
    private int loadIndex;
    private Sprite[] loadedSprites;

    private MapLight[] darknessLights;
    private ParticleSystem[] darknessParticles;
    private ParticleSystem[] daylightParticles;

    /// <summary>
    /// _init is set by Init; _isLoading spans the time from Load until SetBg or a forced Unload;
    /// willUnload records an Unload asked for during that time.
    /// </summary>
    private bool _init, _isReady, _isLoading, willUnload;
    public bool isReady { get { return _isReady; } }
    public bool isLoading { get { return _isLoading; } }

    public void Init(Map parentMap, string bgSpritesToLoad, GameObject bgPrefab)
    {
        map = parentMap;
        prefab = bgPrefab;
        if (!string.IsNullOrEmpty(bgSpritesToLoad))
        {
            // Each comma-separated entry becomes one name, loaded from the Map folder of
            // Resources; with no names, Load goes straight to SetPiece.
            spritesToLoad = bgSpritesToLoad.Split(',');
            loadedSprites = new Sprite[bgSpritesToLoad.Length];
        }
        _init = true;
    }

    public void Load(bool asyncLoad = true)
    {
        // Also while a load runs: an unload asked for meanwhile no longer holds.
        willUnload = false;
        // Load does nothing before Init, once the piece is built, or while a load is already
        // running.
        if (!_init || _isReady || _isLoading)
        { return; }

        _isLoading = true;
        // Without sprite names, or when asyncLoad is false, the prefab is built at once and no
        // sprites are loaded.
        if (asyncLoad && spritesToLoad != null)
        {
            loadIndex = 0;
            StartCoroutine(LoadSprite(0));
        }
        else
        {
            SetPiece();
        }
    }

    public void Unload(bool force = false)
    {
        if (!force && !_isReady && !_isLoading)
        { return; }

        // A forced call, or a built piece that is not loading, is torn down now; an unforced call
        // during a load only sets willUnload.
        if (force || !_isLoading)
        {
            Destroy(container);
            container = null;
            _isReady = false;
            _isLoading = false;

            OnUnload();

            // Each sprite loaded so far is released with Resources.UnloadAsset and its slot
            // cleared, so a cut-short load frees only what it got.
            if (loadedSprites != null)
            {
                for (var i = 0; i < loadedSprites.Length; i++)
                {
                    var s = loadedSprites[i];
                    if (s != null)
                    {
                        Resources.UnloadAsset(s);
                        loadedSprites[i] = null;
                    }
                }
            }
            willUnload = false;
        }
        else
        {
            willUnload = true;
        }
    }

    private IEnumerator LoadSprite(int index)
    {
        string spriteName = spritesToLoad[index];
        // The request is awaited by yielding it; an asset that is missing or is not a Sprite
        // leaves a null slot, which Unload skips.
        ResourceRequest request = Resources.LoadAsync("Map/" + spriteName);
        yield return request;
        loadedSprites[index] = request.asset as Sprite;
        // willUnload is checked only between requests, so an Unload during a load takes effect
        // once the current sprite arrives, and the chain stops there.
        if (!willUnload)
        {
            LoadNextSprite();
        }
        else
        {
            Unload(true);
        }
    }

    private void LoadNextSprite()
    {
        // Sprites load strictly one after another: with three names, indexes 0 and 1 each start
        // the next request, and index 2 calls SetPiece.
        if (loadIndex < spritesToLoad.Length - 1)
        {
            StartCoroutine(LoadSprite(++loadIndex));
        }
        else
        {
            SetPiece();
        }
    }

    private void SetPiece()
    {
        SetBg();
        SetFx();
    }

    private void SetBg()
    {
        container = Instantiate(prefab);
        var t = container.transform;
        t.parent = transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;

        _isReady = true;
        _isLoading = false;
    }

    private void SetFx()
    {
        // Effects are found by the fixed child paths Daylight/Particles, Darkness/Lights and
        // Darkness/Particles; a missing path leaves its array unassigned here.
        var daylight = container.transform.Find("Daylight");
        if (daylight != null)
        {
            var particles = daylight.Find("Particles");
            if (particles != null)
            {
                daylightParticles = new ParticleSystem[particles.childCount];
                for (int i = 0; i < particles.childCount; i++)
                {
                    daylightParticles[i] = particles.GetChild(i).GetComponent<ParticleSystem>();
                }
            }
        }

        var darkness = container.transform.Find("Darkness");
        if (darkness != null)
        {
            var lights = darkness.Find("Lights");
            if (lights != null)
            {
                darknessLights = new MapLight[lights.childCount];
                for (var i = 0; i < lights.childCount; i++)
                {
                    darknessLights[i] = lights.GetChild(i).GetComponent<MapLight>();
                }
            }

            var particles = darkness.Find("Particles");
            if (particles != null)
            {
                darknessParticles = new ParticleSystem[particles.childCount];
                for (var i = 0; i < particles.childCount; i++)
                {
                    darknessParticles[i] = particles.GetChild(i).GetComponent<ParticleSystem>();
                }
            }
        }

        // The starting state follows the map's level mode and is applied without animation, so
        // Ninja mode starts dark.
        bool isNinjaMode = map.levelMode == LevelMode.Ninja;
        SetDarknessMode(isNinjaMode, false, 1f);
    }

    public void SetDarknessMode(bool enabled, bool withAnimation = true, float time = 1f, float delay = 0f)
    {
        if (!_isReady) return;

        if (darknessLights != null)
        {
            if (enabled)
            {
                foreach (var l in darknessLights)
                {
                    l.Show(withAnimation, delay);
                }
            }
            else
            {
                foreach (var l in darknessLights)
                {
                    l.Hide(withAnimation, delay);
                }
            }
        }

        if (darknessParticles != null)
        {
            foreach (var l in darknessParticles)
            {
                // Enabling activates and plays darkness particles; disabling with animation keeps
                // them active and only stops them, so live particles can finish; disabling without
                // animation deactivates them at once.
                if (enabled || !withAnimation)
                {
                    l.gameObject.SetActive(enabled);
                }
                if (enabled)
                {
                    l.Play();
                }
                else
                {
                    l.Stop();
                }
            }
        }

        if (daylightParticles != null)
        {
            foreach (var l in daylightParticles)
            {
                if (!enabled || !withAnimation)
                {
                    l.gameObject.SetActive(!enabled);
                }
                if (!enabled)
                {
                    l.Play();
                }
                else
                {
                    l.Stop();
                }
            }
        }
    }

    private void OnUnload()
    {
        darknessLights = null;
        darknessParticles = null;
    }

    void OnDestroy()
    {
        // Forcing the unload releases sprites and the container even if a load is still running.
        Unload(true);
    }

}
