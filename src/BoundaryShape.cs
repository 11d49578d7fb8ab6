/*
 * Drives the main sliceable shape of a level stage. Init turns the stage's point data into the
 * mesh through the inherited three-argument Init, creates child containers and an optional drop
 * shadow, and bakes the border, decals and object paths into a texture. CreateSlice cuts the
 * outline, spawns a physics-driven RemovedShape for the cut-off piece, knocks loose or reparents
 * decoratives, and, when history is enabled, records both pieces. GetBackRemovedPiece steps that
 * history back and animates a RegeneratedShape, and its finish callback restores the saved mesh
 * snapshot. _shapePoints, _meshCreator and the area fields are shared by all of these, and Init
 * must run before any of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Vectrosity;
using miraTo;
using Ixtefen;

public class BoundaryShape : DynamicShape {

  /// <summary>
  /// Static, so every instance shares it; Init uses it for the boundary shape's own collider, while
  /// the removed type below goes to each RemovedShape made in CreateSlice.
  /// </summary>
  public static ShapeColliderType shapeColliderType = ShapeColliderType.MeshCollider;
  public static ShapeColliderType removedShapeColliderType = ShapeColliderType.MeshCollider;

  /// <summary>
  /// Depth of the front face as used when placing decals and the regeneration effect; it is
  /// separate from the computed frontZ property.
  /// </summary>
  private float _frontZ;
  private float _currentArea;
  /// <summary>
  /// Running counter that only gives unique names to removed-shape GameObjects; Reset sets it back
  /// to 0.
  /// </summary>
  private int removedShapeIndex;
  /// <summary>
  /// Set only by a non-demo Init, as the absolute z distance between the perspective camera and
  /// frontZ.
  /// </summary>
  private float _distanceFromCamera;

  /// <summary>
  /// Copy of the level outline taken before the mesh is built, so Reset and EnableHistory can
  /// return to the starting shape.
  /// </summary>
  private ShapePoint[] _originalShapePoints;
  private float _originalArea;

  [NonSerialized] public bool isDebugMode;

  private LevelStageData _stageData;
  private List<Decal> _decals;
  private List<DecorativeObject> _decoratives;

  private GameController _gameController;
  private AssetManager _assetManager;
  private BoundaryShapeHistory _history;

  private MeshCreatorSettings _meshSettings;
  private RegeneratedShape _regenerated;
  private ShapeRegeneraionFx _regFx;
  private Shake _shake;

  private Transform _shadow;
  private Vector2 _shadowSize;
  /// <summary>
  /// Public because HOTween tweens it by the name "_shadowOffset"; the shadow is placed at the
  /// shape position minus this offset every frame.
  /// </summary>
  [NonSerialized] public Vector3 _shadowOffset;
  
  private Transform _starContainer;
  private Transform _obstacleContainer;
  private Transform _ironEdgeContainer;
  private Transform _othersContainer;
  private Transform _decalContainer;
  private Transform _decorativeContainer;
  private Transform _fxContainer;

  /// <summary>
  /// Static so the named end cap, which VectorLine registers globally, is set up once for all
  /// instances.
  /// </summary>
  private static bool _isLineCapInit = false;
  /// <summary>
  /// Spline sampling density: a path 2.5 units long becomes 25 segments in DrawPath.
  /// </summary>
  private const int PATH_NUMBER_OF_SEGMENT_PER_UNIT = 10;
  /// <summary>
  /// Yaw in degrees that Rotate reaches at ratio 1.
  /// </summary>
  private const float MAX_ROTATE_ANGLE = 7.5f;
  /// <summary>
  /// Snapshot held between GetBackRemovedPiece and the end of the regeneration animation, then
  /// cleared.
  /// </summary>
  private MeshCreator.MeshSnapShot lastSnapShot = null;

  /// <summary>
  /// Line width for object paths, taken from the screen width when the component is created; a
  /// 1080-pixel-wide screen gives 21.6.
  /// </summary>
  private float OBJECT_PATH_WIDTH = Screen.width / 50f;

  #region "Getters"
  public float frontZ {
    // The mesh extends toward negative z, so the front face sits at minus the summed heights times
    // the z scale; heights 0.2, 0.05 and 0.1 at scale 1 give -0.35.
    get { return -(_meshCreator.settings.upperHeight + _meshCreator.settings.bevelHeight + _meshCreator.settings.baseHeight) * transform.localScale.z; }
  }

  public float areaPercentage {
    // Fraction of the original area still present: 40 original and 30 current gives 0.75; it is 1
    // right after Init or Reset.
    get { return _currentArea / _originalArea; }
  }

  public float currentArea {
    get { return _currentArea; }
  }

  public float distanceFromCamera {
    get { return _distanceFromCamera; }
  }

  public Bounds bounds {
    get {
      // World-space renderer bounds, used for shadow sizing and for the off-screen swipe
      // positions.
      return _meshRenderer.bounds;
    }
  }

  public float originalArea {
    get { return _originalArea; }
  }

  public List<Decal> decals {
    get { return _decals; }
  }

  public List<DecorativeObject> decoratives {
    get { return _decoratives; }
  }

  public MeshCreatorSettings meshSettings {
    get { return _meshSettings; }
  }

  public LevelStageData stageData {
    get { return _stageData; }
  }

  public Transform starContainer {
    get { return _starContainer; }
  }

  public Transform obstacleContainer {
    get { return _obstacleContainer; }
  }

  public Transform ironEdgeContainer {
    get { return _ironEdgeContainer; }
  }

  public Transform othersContainer {
    get { return _othersContainer; }
  }

  public Transform decalContainer {
    get {return _decalContainer; }
  }

  public Transform decorativeContainer {
    get { return _decorativeContainer; }
  }

  public Transform fxContainer {
    get { return _fxContainer; }
  }
  #endregion

  #region "Init"
  /// <summary>
  /// Must run before any other member. With isDemo the shape gets one menu material for all three
  /// slots and fixed mesh settings, and skips the shadow, baked paths, collider, scratch lists,
  /// area and camera distance.
  /// </summary>
  public void Init(GameController controller, AssetManager anAssetManager, LevelStageData aStageData, bool isDemo = false) {
    _gameController = controller;
    _assetManager = anAssetManager;

    _stageData = aStageData;
    LevelShapeData shapeData = _stageData.shape;
    ShapeSettingsData settingsData = DataManager.Instance.GetShapeSettings(shapeData.presetId);
    
    List<LevelShapePointData> levelShapePoints = shapeData.points;
    ShapePoint[] shapePoints = new ShapePoint[levelShapePoints.Count];
    for (int i = 0; i < levelShapePoints.Count; i++) {
      Vector2 point = levelShapePoints[i].point;
      // Each point keeps its index in the level data; the last argument is always 0 here.
      shapePoints[i] = new ShapePoint(point.x, point.y, levelShapePoints[i].type, i, 0);
    }
    _originalShapePoints = (ShapePoint[])shapePoints.Clone();

    // Set Materials
    Texture mainTexture = null;
    // Appends the quality variant to the material name, so a High, Medium or Low material is
    // loaded.
    string qualitySuffix = GetTextureSuffixForQualitySettings();
    Material mainMat = anAssetManager.GetMaterial(settingsData.materialName + qualitySuffix);
    // Slots follow the comments below: main face, base, side. Slot 1 later receives the baked path
    // texture.
    Material[] materials = new Material[3];
    if (!isDemo) {
      mainTexture = Resources.Load<Texture>("Textures/" + settingsData.textureName);

      // Main Face
      Material mainFaceMat = Instantiate(mainMat);
      mainFaceMat.mainTexture = mainTexture;
      materials[0] = mainFaceMat;
      // Base
      materials[1] = Instantiate(mainMat);
      // Side
      materials[2] = anAssetManager.GetMaterial(settingsData.insideMaterialName + qualitySuffix);

      _meshSettings = shapeData.meshSettings;
    } else {
      // Demo mode shares one material across all three slots.
      materials[0] = materials[1] = materials[2] = anAssetManager.GetMaterial(settingsData.menuMaterialName + qualitySuffix);
      _meshSettings = new MeshCreatorSettings(0.25f, 0.25f, 0.01f, 0.0175f, 0.2f, 0f);
    }

    // The mesh is built first so the containers below are parented under the finished shape
    // object.
    Init(shapePoints, materials, _meshSettings);

    // Create Containers
    GameObject starParent = new GameObject("Stars");
    starParent.layer = gameObject.layer;
    _starContainer = starParent.transform;
    _starContainer.parent = transform;
    _starContainer.localPosition = Vector3.zero;

    GameObject obstacleParent = new GameObject("Obstacles");
    obstacleParent.layer = gameObject.layer;
    _obstacleContainer = obstacleParent.transform;
    _obstacleContainer.parent = transform;
    _obstacleContainer.localPosition = Vector3.zero;

    GameObject ironEdgeParent = new GameObject("Iron Edges");
    ironEdgeParent.layer = gameObject.layer;
    _ironEdgeContainer = ironEdgeParent.transform;
    _ironEdgeContainer.parent = transform;
    _ironEdgeContainer.localPosition = Vector3.zero;

    GameObject othersParent = new GameObject("Others");
    othersParent.layer = gameObject.layer;
    _othersContainer = othersParent.transform;
    _othersContainer.parent = transform;
    _othersContainer.localPosition = Vector3.zero;

    GameObject fxParent = new GameObject("Fx");
    fxParent.layer = gameObject.layer;
    _fxContainer = fxParent.transform;
    _fxContainer.parent = transform;
    _fxContainer.localPosition = Vector3.zero;

    // Create Shadow
    if (!isDemo) {
      // The shadow exists only at High game quality. It is parented to the shape's parent, not the
      // shape, so Update and SetPosition move it by hand using _shadowOffset.
      if (QualityManager.qualitySettings.gameQuality == QualityManager.QualityLevel.High) {
        GameObject shadowGO = new GameObject("Shadow");
        _shadow = shadowGO.transform;
        _shadow.parent = transform.parent;
        shadowGO.layer = gameObject.layer;

        SpriteRenderer shadowRenderer = shadowGO.AddComponent<SpriteRenderer>();
        shadowRenderer.sprite = _assetManager.GetSprite("Shape Shadow");
        shadowRenderer.color = new Color(1, 1, 1, 0.4f);
        // Unscaled sprite size; UpdateShadow divides the shape bounds by it to get the shadow
        // scale.
        _shadowSize = shadowRenderer.bounds.size;
        UpdateShadow(false);
      }
    }

    if (!isDemo) {
      // Set Path End Caps
      if (!_isLineCapInit) {
        _isLineCapInit = true;
        Material capMat = Instantiate(anAssetManager.GetMaterial("Shape Path Cap"));
        capMat.SetColor("_Color", settingsData.decalColor);
        VectorLine.SetEndCap("ShapePathEndCap", EndCap.Mirror, capMat, anAssetManager.GetTexture2D("Shape Path Cap"));
      }
      Material pathMat = Instantiate(anAssetManager.GetMaterial("Shape Path"));
      pathMat.SetColor("_Color", settingsData.decalColor);
      // Replaces the base slot's texture with a copy of the main texture that has the border,
      // decals and paths painted in.
      materials[1].mainTexture = CreateTextureWithPaths(mainTexture, pathMat);

      // Collider
      AddCollider(shapeColliderType, _meshFilter.sharedMesh);

      // Set Decoratives
      SetDecoratives();

      // Create Temporary Arrays
      int tmpArrayCapacity = (int)(shapePoints.Length * 1.25f);
      _tmpSlicePoints1 = new List<ShapePoint>(tmpArrayCapacity);
      _tmpSlicePoints2 = new List<ShapePoint>(tmpArrayCapacity);
      _tmpDistances = new List<float>(tmpArrayCapacity);
      
      // Set Original Area
      _originalArea = miraTo.Math.ShapeArea(shapePoints);
      _currentArea = _originalArea;

      // Set Distance From Camera
      _distanceFromCamera = Mathf.Abs(GameController.cameraPerspective.transform.position.z - frontZ);
    }
  }

  /// <summary>
  /// High returns no suffix, Medium "-Mid" and anything else "-Low", so a material named "Rock" at
  /// Medium loads "Rock-Mid".
  /// </summary>
  private string GetTextureSuffixForQualitySettings() {
    if (QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.High) {
      return string.Empty;
    } else if (QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.Medium) {
      return "-Mid";
    } else {
      return "-Low";
    }
  }

  /// <summary>
  /// Returns at once when no shadow was made (demo or non-High quality). The scale is bounds over
  /// sprite size times 1.5, clamped to 0.25–1.5 on x and 0.25–2.5 on y: bounds 4 wide and a sprite
  /// 8 wide give 0.75. The shadow sits 0.3 right and 0.3 down at z 0.49.
  /// </summary>
  private void UpdateShadow(bool withAnimation = true) {
    if (_shadow == null) {
      return;
    }

    Bounds bounds = _meshRenderer.bounds;
    Vector2 shapeCenter = bounds.center;
    float scaleX = bounds.size.x / _shadowSize.x * 1.5f;
    float scaleY = bounds.size.y / _shadowSize.y * 1.5f;

    Vector3 shapePosition = transform.position;
    Vector3 shadowPosition = new Vector3(shapeCenter.x + shapePosition.x + 0.3f, shapeCenter.y + shapePosition.y - (0.3f), 0.49f);
    Vector3 shadowScale = new Vector3(Mathf.Clamp(scaleX, 0.25f, 1.5f), Mathf.Clamp(scaleY, 0.25f, 2.5f), 0f);
    
    // Stored as shape minus shadow so UpdatePosition can recover the shadow position from whatever
    // position the shape has moved to.
    Vector3 shadowOffset = shapePosition - shadowPosition;

    if (withAnimation) {
      // Both tweens last 0.1 s; the position follows the tweened offset through UpdatePosition
      // each frame.
      HOTween.To(this, 0.1f, new TweenParms().Prop("_shadowOffset", shadowOffset).Ease(EaseType.EaseOutSine));
      HOTween.To(_shadow, 0.1f, new TweenParms().Prop("localScale", shadowScale).Ease(EaseType.EaseOutSine));
    } else {
      _shadow.position = _shadowOffset = shadowOffset;
      _shadow.localScale = shadowScale;
    }
  }

  /// <summary>
  /// Needs a non-null mainTexture, so it is only called outside demo mode. It clears a temporary
  /// render texture to black, draws the main texture with a top-left pixel matrix, then layers the
  /// border, decals and paths in that order, later layers covering earlier ones.
  /// RenderTexture.active must stay on renderTex across every RenderMesh call until ReadPixels.
  /// </summary>
  private Texture CreateTextureWithPaths(Texture mainTexture, Material pathMaterial) {
    int width = mainTexture.width;
    int height = mainTexture.height;

    RenderTexture renderTex = RenderTexture.GetTemporary(width, height);
    RenderTexture.active = renderTex;
    GL.Clear(false, true, Color.black);
    GL.PushMatrix();
    GL.LoadPixelMatrix(0, width, height, 0);
    Graphics.DrawTexture(new Rect(0, 0, width, height), mainTexture);
    GL.PopMatrix();
    
    // Draw Border
    LevelShapeData shapeData = _stageData.shape;
    LevelBorderData borderData = shapeData.border;
    // An id of -1 means the stage has no border.
    if (borderData != null && borderData.id != -1) {
      RenderBorder (borderData);
    }

    // Draw Decals
    List<LevelDecalData> decals = shapeData.decals;
    if (decals != null && decals.Count > 0) {
      DataManager dataManager = DataManager.Instance;
      Material mat = _assetManager.GetMaterial("Shape Decal");
      foreach (LevelDecalData levelDecalData in shapeData.decals) {
        // Decal definitions are looked up by id; a decal whose texture fails to load is skipped
        // silently, and each drawn texture is unloaded right after use.
        DecalData decalData = dataManager.shapeDecals[levelDecalData.id];
        Texture2D decalTexture = Resources.Load<Texture2D>("Decals/" + decalData.textureFilename);
        if (decalTexture != null) {
          Material decalMaterial = new Material(mat);
          decalMaterial.mainTexture = decalTexture;
          RenderDecal(decalMaterial, levelDecalData.position, levelDecalData.scale, levelDecalData.rotation, width, height);
          Resources.UnloadAsset(decalTexture);
        }
      }
    }
    
    // Draw Path of Star
    List<LevelStarData> stars = _stageData.GetStars(_gameController.levelMode);
    if (stars != null) {
      foreach (LevelStarData starData in stars) {
        if (starData.type == Star.StarType.Saw) {
          RenderPath(starData.pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
        }
      }
    }

    // Draw Path of Obsatacle
    List<LevelObstacleData> obstacles = _stageData.obstacles;
    if (obstacles != null) {
      foreach (LevelObstacleData obstacleData in obstacles) {
        // Unbound obstacles and those with no path points are skipped; the pods, flamethrowers and
        // wind blades below follow the same rule.
        if (!obstacleData.unbinded) {
          PathData pathData = obstacleData.pathData;
          if (pathData != null && pathData.points.Count > 0) {
            RenderPath(pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
          }
        }
      }
    }

    // Draw Path of Electric Pod
    List<LevelElectricPodData> electricPods = _stageData.electricPods;
    if (electricPods != null) {
      foreach (LevelElectricPodData electricPodData in electricPods) {
        if (!electricPodData.unbinded) {
          PathData pathData = electricPodData.pathData;
          if (pathData != null && pathData.points.Count > 0) {
            RenderPath(pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
          }
        }
      }
    }

    // Draw Path of Flamethrower
    List<LevelFlamethrowerData> flamethrowers = _stageData.flamethrowers;
    if (flamethrowers != null) {
      foreach (LevelFlamethrowerData flamethrowerData in flamethrowers) {
        if (!flamethrowerData.unbinded) {
          PathData pathData = flamethrowerData.pathData;
          if (pathData != null && pathData.points.Count > 0) {
            RenderPath(pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
          }
        }
      }
    }

    // Draw Path of Wind Blades
    List <LevelWindBladeData> windBlades = _stageData.windBlades;
    if (windBlades != null) {
      foreach (LevelWindBladeData windBladeData in windBlades) {
        if (!windBladeData.unbinded) {
          PathData pathData = windBladeData.pathData;
          if (pathData != null && pathData.points.Count > 0) {
            RenderPath (pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
          }
        }
      }
    }

    // ReadPixels copies from the active render texture, so this has to come before active is reset
    // and the temporary texture released. Apply(false) uploads the pixels without mipmaps.
    Texture2D tex = new Texture2D(width, height);
    tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    tex.Apply(false);
    RenderTexture.active = null;
    RenderTexture.ReleaseTemporary(renderTex);

    return tex;
  }

  /// <summary>
  /// Builds a scene VectorLine only to borrow its mesh and materials, paints that mesh at zero
  /// offset and unit scale, then destroys the line object at once so nothing stays in the scene.
  /// </summary>
  private void RenderPath(PathData pathData, Material material, string endCapName, float width) {
    VectorLine line = DrawPath(pathData, material, endCapName, width);
    GameObject go = line.vectorObject;
    RenderMesh(line.mesh, go.GetComponent<MeshRenderer>().materials, Vector2.zero, Vector2.one, 0f, 1f);
    DestroyImmediate(go);
  }

  /// <summary>
  /// The quad is sized at texture pixels over 100, so a 256×128 decal is 2.56×1.28 units, centered
  /// on the origin with UVs 0–1. The position is divided by the shape texture's size in the same
  /// units: x 1.28 on a 512-wide texture becomes 0.25.
  /// </summary>
  private void RenderDecal(Material material, Vector3 pos, Vector2 scale, float rotation, int shapeTextureWidth, int shapeTextureHeight) {
    Texture mainTexture = material.mainTexture;
    Vector2 meshSize = new Vector2(mainTexture.width / 100f, mainTexture.height / 100f);
    MeshBuilder meshBuilder = new MeshBuilder();
    MeshTools.BuildQuad(meshBuilder,
      new Vector3(-meshSize.x * 0.5f, -meshSize.y * 0.5f, 0f),
      new Vector3(-meshSize.x * 0.5f, meshSize.y * 0.5f, 0f),
      new Vector3(meshSize.x * 0.5f, meshSize.y * 0.5f, 0f),
      new Vector3(meshSize.x * 0.5f, -meshSize.y * 0.5f, 0f),
      new Vector2(0, 0),
      new Vector2(0, 1),
      new Vector2(1, 1),
      new Vector2(1, 0)
    );
    RenderMesh(meshBuilder.CreateMesh(), new Material[] { material }, new Vector2(pos.x / (shapeTextureWidth / 100f), pos.y / (shapeTextureHeight / 100f)), scale, rotation);
  }

  /// <summary>
  /// Logs an error and draws nothing when the border definition or its texture is missing.
  /// Otherwise it strokes the current outline as a closed, non-spline line of width borderData.size
  /// and alpha borderData.alpha.
  /// </summary>
  private void RenderBorder(LevelBorderData borderData) {
    DataManager dataManager = DataManager.Instance;
    DecalData decalData = dataManager.shapeBorders[borderData.id];
    if (decalData == null) {
      Debug.LogError("Decal Data not found!");
      return;
    }
    Texture2D borderTexture = Resources.Load<Texture2D>("Borders/" + decalData.textureFilename);
    if (borderTexture == null) {
      Debug.LogError("Border Texture not found!");
      return;
    }

    Material mat = _assetManager.GetMaterial("Shape Decal");
    Material borderMaterial = new Material(mat);
    borderMaterial.mainTexture = borderTexture;

    int shapePointsCount = _shapePoints.Length;
    Vector3[] points = new Vector3[shapePointsCount + 1];
    for (int i = 0; i < shapePointsCount; i++) {
      points[i] = new Vector3(_shapePoints[i].x, _shapePoints[i].y, 0);
    }
    // Repeating the first point closes the outline: four corners become five points.
    points[shapePointsCount] = points[0];

    // No end cap is set, and the line is closed, so DrawPath would not apply one anyway.
    VectorLine line = DrawPath(points, null, null, borderData.size, false, true);
    RenderMesh(line.mesh, new Material[] { borderMaterial }, Vector2.zero, Vector2.one, 0f, borderData.alpha);

    Resources.UnloadAsset(borderTexture);
    DestroyImmediate(line.vectorObject);
  }

  /// <summary>
  /// Paints a mesh into the active render target in immediate mode under an orthographic matrix.
  /// The TRS uses the mesh creator's texture scale and total texture offset plus the caller's
  /// offset, with rotation in degrees about z, so painted items line up with the shape's UVs.
  /// Submesh i uses materials[i], so the array needs at least subMeshCount entries.
  /// </summary>
  private void RenderMesh(Mesh mesh, Material[] materials, Vector2 offset, Vector2 scale, float rotation, float alpha = 1f) {
    GL.PushMatrix();
    GL.LoadIdentity();
    GL.LoadOrtho();

    float textureScale = _meshCreator.textureScale;
    Vector2 textureOffset = _meshCreator.totalTextureOffset;
    textureOffset.x += offset.x;
    textureOffset.y += offset.y;

    Matrix4x4 trs = Matrix4x4.TRS(new Vector3(textureOffset.x, textureOffset.y, 0.5f), Quaternion.Euler(0, 0, rotation), new Vector3(textureScale * scale.x, textureScale * scale.y, textureScale));
    GL.MultMatrix(trs);

    Vector3[] vertices = mesh.vertices;
    Color[] colors = mesh.colors;
    Vector2[] meshUvs = mesh.uv;
    for (int i = 0; i < mesh.subMeshCount; i++) {
      materials[i].SetPass(0);
      GL.Begin(GL.TRIANGLES);

      int[] tris = mesh.GetTriangles(i);
      for (int j = 0; j < tris.Length; j++) {
        int tri = tris[j];
        Vector3 vertex = vertices[tri];
        Vector2 meshUv = meshUvs[tri];
        // Meshes without enough vertex colours fall back to white; alpha scales every colour,
        // alpha included.
        GL.Color((tri < colors.Length) ? colors[tri] * alpha : Color.white * alpha);
        GL.TexCoord2(meshUv.x, meshUv.y);
        GL.Vertex3(vertex.x, vertex.y, vertex.z);
      }

      GL.End();
    }

    GL.PopMatrix();
  }
  #endregion

  /// <summary>
  /// The shadow is re-placed every frame after the base update, so it follows tweens and shakes
  /// applied to the shape.
  /// </summary>
  protected override void Update() {
    base.Update();
    UpdatePosition();
  }

  /// <summary>
  /// shapePoints1 is the outline that stays and shapePoints2 the piece that falls away. The order
  /// is: cut, collider, shadow, area, cancel any running regeneration, spawn the removed piece,
  /// slice decoratives, then record history.
  /// </summary>
  public RemovedShape CreateSlice(Vector2 point1, Vector2 point2, ref ShapePoint[] shapePoints1, ref ShapePoint[] shapePoints2, bool firstShapeRemaining, Vector3 splitForce, Vector3 splitTorque, Vector3 removedShapeOffset, Plane[] slicePlanes, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {
    // Assigned before cutting so the area and collider updates below work on the remaining
    // outline.
    _shapePoints = shapePoints1;
    
    // Cut Shape
    CutShape(shapePoints1, shapePoints2, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);

    // Update Collider
    UpdateCollider();

    // Shadow
    UpdateShadow();

    // Update current area
    _currentArea = miraTo.Math.ShapeArea(_shapePoints);

    // Delete last regeneration shape
    if (_regenerated != null) {
      Destroy(_regenerated.gameObject);
      _regenerated = null;
    }

    // Create Removed Shape
    GameObject removedShapeGO = new GameObject("Shape_Removed_" + removedShapeIndex);
    RemovedShape removedShape = removedShapeGO.AddComponent<RemovedShape>();
    removedShape.Init(_gameController, shapePoints2, this, _meshSettings, _meshCreator, removedShapeColliderType);
    // The offset is applied before the impulses, so the piece starts displaced from the cut and
    // then flies with the given force and torque.
    removedShape.transform.Translate(removedShapeOffset);
    removedShape.rigidbody.AddForce(splitForce, ForceMode.Impulse);
    removedShape.rigidbody.AddTorque(splitTorque, ForceMode.Impulse);
    removedShapeIndex++;

    // Slice Objects
    SliceObjectsOnShape(point1, point2, shapePoints2, removedShape, splitForce, splitTorque, removedShapeOffset, slicePlanes);

    // Add History
    if (_history != null) {
      _history.AddBoundaryShapeHistory(shapePoints1, _meshCreator.GetSnapShot());
      _history.AddRemovedShapeHistory(shapePoints2, point1, point2, firstShapeRemaining, firstShapeIsToTheRightOfCut);
    }

    return removedShape;
  }

  public bool MeshDoesAllowCut(Vector3 slashPoint1, Vector3 slashPoint2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {
    return _meshCreator.DoesAllowCut(slashPoint1, slashPoint2, usingFirstShape, firstShapeIsToTheRightOfCut);
  }

  /// <summary>
  /// Only decoratives are handled. A decorative the cut passes through is split and kicked. One
  /// that is whole but centered inside the removed piece is either kicked or carried off with that
  /// piece.
  /// </summary>
  private void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2, ShapePoint[] removedShapePoint, RemovedShape removedShape, Vector3 baseForce, Vector3 baseTorque, Vector3 removedShapeOffset, Plane[] slicePlanes) {
    // Slice Decoratives
    if (_decoratives != null && _decoratives.Count > 0) {
      float slashMagnitude = baseForce.magnitude;
      DecorativeObject decorative = null;
      GameObject clippedDecorativeGo = null;
      for (int i = 0; i < _decoratives.Count; i++) {
        decorative = _decoratives[i];
        bool sliceSuccessfully = decorative.Slice(slicePoint1, slicePoint2, slicePlanes, out clippedDecorativeGo);
        if (sliceSuccessfully) {
          decorative.transform.Translate(removedShapeOffset);
          // The kick gets 1.1–1.25 times the slash force and 1–1.2 times the torque, so pieces do
          // not move in lockstep.
          decorative.Kick(baseForce * UnityEngine.Random.Range(1.1f, 1.25f), baseTorque * UnityEngine.Random.Range(1f, 1.2f));

          if (clippedDecorativeGo) {
            // Translate object offset
            clippedDecorativeGo.transform.Translate(removedShapeOffset);
            // The clipped half becomes a free physics body with a box collider and a Remover, and
            // gets a much smaller spin of 0.15–0.2 times the torque.
            clippedDecorativeGo.AddComponent<Remover>();
            clippedDecorativeGo.AddComponent<BoxCollider>();
            Rigidbody rigidbody = clippedDecorativeGo.AddComponent<Rigidbody>();
            rigidbody.AddForce(baseForce * UnityEngine.Random.Range(1f, 1.25f), ForceMode.Impulse);
            rigidbody.AddTorque(baseTorque * UnityEngine.Random.Range(0.15f, 0.2f), ForceMode.Impulse);
          }

          // Stepping i back re-checks the same index; it only advances when the calls above take
          // the decorative out of _decoratives, as DetachObject does.
          i--;
        } else {
          // Detect if the center of object is in removed part
          if (miraTo.Math.PointInPolygon(decorative.transform.position, removedShapePoint)) {
            decorative.transform.Translate(removedShapeOffset);

            // A slash stronger than 6 kicks the decorative off; a weaker one parents it to the
            // removed shape and detaches it, so it falls with that piece.
            if (slashMagnitude > 6) {
              decorative.Kick(baseForce * UnityEngine.Random.Range(1.1f, 1.25f), baseTorque * UnityEngine.Random.Range(1f, 1.2f));
            } else {
              decorative.transform.parent = removedShape.transform;
              decorative.Detach();
            }

            i--;
          }
        }
      }
    }
  }
  #region "Path"
  /// <summary>
  /// Flattens the path to z 0. A closed path drops its last stored point and passes the closed flag
  /// on instead, so 5 stored points give 4.
  /// </summary>
  private VectorLine DrawPath(PathData pathData, Material material, string endCapName, float width) {
    List<Vector3> vectorPoints = pathData.points;
    bool isClosedPath = pathData.closed;
    int vectorPointCount = (isClosedPath) ? (vectorPoints.Count - 1) : vectorPoints.Count;
    Vector3[] points = new Vector3[vectorPointCount];
    for (int i = 0; i < vectorPointCount; i++) {
      points[i] = new Vector3(vectorPoints[i].x, vectorPoints[i].y, 0);
    }

    return DrawPath(points, material, endCapName, width, pathData.spline, isClosedPath);
  }

  /// <summary>
  /// Spline paths are resampled by length, including the closing gap when closed: a length of 3.2
  /// gives 32 segments in a 33-point line. Other paths use the points as given. The returned line
  /// owns a scene object (vectorObject) that the caller must destroy.
  /// </summary>
  private VectorLine DrawPath(Vector3[] points, Material material, string endCapName, float width, bool isSpline, bool closed) {
    VectorLine line = null;
    if (isSpline) {
      float length = miraTo.Math.LineLength(points);
      if (closed) {
        length += Vector3.Distance(points[0], points[points.Length - 1]);
      }
      int numberOfSegment = (int)(length * PATH_NUMBER_OF_SEGMENT_PER_UNIT);
      line = new VectorLine(name, new Vector3[numberOfSegment + 1], material, width, LineType.Continuous, Joins.Weld);
      line.MakeSpline(points, numberOfSegment, closed);
    } else {
      line = new VectorLine(name, points, material, width, LineType.Continuous, Joins.Weld);
    }
    line.AddNormals();
    line.continuousTexture = true;
    
    // End caps are used only on open lines and only when a cap name is given.
    if (!closed && !string.IsNullOrEmpty(endCapName)) {
      line.endCap = endCapName;
    }

    line.Draw3D();

    return line;
  }
  #endregion

  #region "Decoratives"
  private void SetDecoratives() {
  }

  /// <summary>
  /// The prefab must carry a DecorativeObject component on its root.
  /// </summary>
  private DecorativeObject AddDecorative(GameObject prefab, Vector2 position, Quaternion rotation) {
    GameObject goCopy = Instantiate(prefab);
    DecorativeObject copyComponent = goCopy.GetComponent<DecorativeObject>();
    AddDecorative(copyComponent, position, rotation);
    return copyComponent;
  }

  /// <summary>
  /// The container and list are created on first use. The decorative is initialized against this
  /// shape's transform, then moved to the container and given its layer.
  /// </summary>
  private void AddDecorative(DecorativeObject decorative, Vector2 position, Quaternion rotation) {
    if (_decorativeContainer == null) {
      GameObject go = new GameObject("Decoratives");
      go.layer = gameObject.layer;
      _decorativeContainer = go.transform;
      _decorativeContainer.parent = transform;
    }

    if (_decoratives == null) {
      _decoratives = new List<DecorativeObject>(3);
    }
    decorative.Init(null, this, transform, position, rotation);
    _decoratives.Add(decorative);

    GameObject decorativeGO = decorative.gameObject;
    decorativeGO.layer = _decorativeContainer.gameObject.layer;
    decorativeGO.transform.parent = _decorativeContainer;
  }

  private void RemoveDecorative(DecorativeObject decorative) {
    if (decorative.gameObject) {
      Destroy(decorative.gameObject);
    }
    _decoratives.Remove(decorative);
  }

  /// <summary>
  /// Destroy runs at the end of the frame, but the list is cleared at once so later code sees no
  /// decoratives.
  /// </summary>
  private void RemoveAllDecoratives() {
    if (_decoratives == null || _decoratives.Count == 0) {
      return;
    }
    foreach (DecorativeObject decorative in _decoratives) {
      Destroy(decorative.gameObject);
    }
    _decoratives.Clear();
  }

  /// <summary>
  /// Drops the reference without destroying, so the decorative keeps living outside this shape, as
  /// after a slice.
  /// </summary>
  public void DetachObject(DecorativeObject decorative) {
    _decoratives.Remove(decorative);
  }
  #endregion

  #region "Decals"
  private void SetDecals() {
  }

  private Decal AddDecal(GameObject prefab, Vector2 position) {
    GameObject goCopy = Instantiate(prefab);
    Decal copyComponent = goCopy.GetComponent<Decal>();
    AddDecal(copyComponent, position);
    return copyComponent;
  }

  /// <summary>
  /// The world position is set before parenting, and assigning a parent keeps world position, so
  /// the decal ends up Config.decalDistanceFromShape in front of _frontZ.
  /// </summary>
  private void AddDecal(Decal decal, Vector2 position) {
    if (_decalContainer == null) {
      GameObject go = new GameObject("Decals");
      go.layer = gameObject.layer;
      _decalContainer = go.transform;
      _decalContainer.parent = transform;
    }

    if (_decals == null) {
      _decals = new List<Decal>(3);
    }
    decal.boundaryShape = this;
    _decals.Add(decal);

    GameObject decalGO = decal.gameObject;
    decalGO.layer = _decalContainer.gameObject.layer;
    Transform decalT = decalGO.transform;
    decalT.position = new Vector3(position.x, position.y, _frontZ - Config.decalDistanceFromShape);
    decalT.parent = _decalContainer;
  }

  private void RemoveDecal(Decal decal) {
    if (decal.gameObject) {
      Destroy(decal.gameObject);
    }
    _decals.Remove(decal);
  }

  private void RemoveAllDecals() {
    if (_decals == null || _decals.Count == 0) {
      return;
    }
    foreach (Decal decal in _decals) {
      Destroy(decal.gameObject);
    }
    _decals.Clear();
  }

  public void DetachObject(Decal decal) {
    _decals.Remove(decal);
  }
  #endregion

  /// <summary>
  /// A Shake component is added on the first call and reused afterwards.
  /// </summary>
  public void Shake(float magnitude, float time, float maxMagnitudeTime = 0f, bool useUnscaledTime = false) {
    if (_shake == null) {
      _shake = gameObject.AddComponent<Shake>();
    }
    _shake.StartShake(magnitude, time, maxMagnitudeTime, useUnscaledTime);
  }

  /// <summary>
  /// Sets an absolute yaw with no pitch or roll: ratio 0.4 gives 3°, ratio -1 gives -7.5°.
  /// </summary>
  public void Rotate(float ratio) {
    transform.rotation = Quaternion.Euler(0, MAX_ROTATE_ANGLE * ratio, 0); 
  }

  /// <summary>
  /// The shadow is moved in the same call so it does not lag a frame behind a jump.
  /// </summary>
  public void SetPosition(Vector3 position) {
    transform.position = position;
    if (_shadow) {
      _shadow.position = position - _shadowOffset;
    }
  }

  private void UpdatePosition() {
    if (_shadow) {
      _shadow.position = transform.position - _shadowOffset;
    }
  }

  #region "History"
  /// <summary>
  /// Idempotent. The first history entry pairs the original outline with the mesh snapshot taken
  /// now, so call it after Init.
  /// </summary>
  public void EnableHistory() {
    if (_history != null) {
      return;
    }

    // Init History
    _history = new BoundaryShapeHistory(_originalShapePoints, _meshCreator.GetSnapShot());
  }

  /// <summary>
  /// Needs history in both lists and no regeneration animation in progress.
  /// </summary>
  public bool IsReadyForGetBackPiece() {
    return !IsHistoryEmpty() && _regenerated == null;
  }

  public bool IsHistoryEmpty() {
    return (_history == null || _history.shapeHistoryCount == 0 || _history.removedShapeHistoryCount == 0);
  }

  /// <summary>
  /// Returns false when history is off, a regeneration is running, or neither history list could
  /// step back. On success it loads the previous mesh, pushes a RegeneratedShape out from the cut
  /// and starts the effect; the final mesh is restored when the animation ends.
  /// </summary>
  public bool GetBackRemovedPiece() {
    if (_history == null || _regenerated != null) {
      return false;
    }
    
    BoundaryShapeState currentShapeState;
    bool backInShapeHistorySuccessfully = _history.BackInShapeHistory(out currentShapeState);

    RemovedShapeState removedShapeState;
    bool backInRemovedShapeHistorySuccessfully = _history.BackInRemovedShapeHistory(out removedShapeState);

    if (!backInShapeHistorySuccessfully && !backInRemovedShapeHistorySuccessfully) {
      return false;
    }

    // Load Shape
    lastSnapShot = currentShapeState.meshSnapShot;
    _meshCreator.LoadSnapShot(lastSnapShot, false);

    // Create Slice
    Vector2 point1 = removedShapeState.slashPoint1;
    Vector2 point2 = removedShapeState.slashPoint2;
    ShapePoint[] removedShapePoints = removedShapeState.shapePoints;
    CutShape(_shapePoints, removedShapePoints, point1, point2, removedShapeState.firstShapeRemaining, removedShapeState.firstShapeIsToTheRightOfCut);

    // Calculating direction
    float distance = Vector2.Distance(point1, point2);
    float horizontalDistance = Mathf.Abs(point1.x - point2.x);
    float slopeAngle = Mathf.PI * 0.5f - Mathf.Acos(horizontalDistance / distance);
    float direction = (Mathf.Sign(point2.x - point1.x) == Mathf.Sign(point2.y - point1.y)) ? (Mathf.PI - slopeAngle) : slopeAngle;
    const float DISTANCE = 0.35f;
    Vector2 middlePoint = new Vector2((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f);
    Vector2 offset = new Vector2(Mathf.Cos(direction) * DISTANCE, Mathf.Sin(direction) * DISTANCE);
    // If a point 0.35 units along the normal from the cut's midpoint lies inside the remaining
    // outline, the normal is flipped so the piece moves outward.
    if (miraTo.Math.PointInPolygon(middlePoint + offset, _shapePoints)) {
      direction += Mathf.PI;
      offset.x = Mathf.Cos(direction) * DISTANCE;
      offset.y = Mathf.Sin(direction) * DISTANCE;
    }

    // Create Regenerated Shape
    GameObject go = new GameObject("Regenerated Shape");
    _regenerated = go.AddComponent<RegeneratedShape>();
    _regenerated.Init(removedShapePoints, this, _meshSettings, _meshCreator);
    // The string names OnRegenaretionAnimDidFinish below, so renaming that method means changing
    // this string too.
    _regenerated.StartAnimation(offset, "OnRegenaretionAnimDidFinish");

    // Regeneration Anim
    ShowRegenerationAnim(new Vector3(point1.x, point1.y, _frontZ - 0.2f), new Vector3(point2.x, point2.y, _frontZ - 0.2f));

    // Set new info to current shape
    _shapePoints = currentShapeState.shapePoints;
    _currentArea = miraTo.Math.ShapeArea(_shapePoints);

    return true;
  }

  /// <summary>
  /// Restores the saved snapshot, materials and collider, then plays the camera shake and haptic.
  /// Clearing _regenerated allows the next get-back.
  /// </summary>
  private void OnRegenaretionAnimDidFinish() {
    _meshCreator.LoadSnapShot(lastSnapShot);
    lastSnapShot = null;
    UpdateMaterials();
    UpdateCollider();
    
    _gameController.Shake();
    HapticFeedback.Impact(HapticFeedback.ImpactType.Medium);

    _regenerated = null;
  }

  /// <summary>
  /// The effect object is created on first use under the fx container and reused afterwards.
  /// </summary>
  private void ShowRegenerationAnim(Vector3 point1, Vector3 point2) {
    if (_regFx == null) {
      Transform regFxT = Instantiate(_assetManager.GetGameObject("Shape Regeneration Fx")).transform;
      regFxT.parent = fxContainer;
      regFxT.localPosition = Vector3.zero;
      regFxT.localRotation = Quaternion.identity;
      _regFx = regFxT.GetComponent<ShapeRegeneraionFx>();
    }
    _regFx.Play(point1, point2);
  }
  #endregion

  /// <summary>
  /// Returns the shape to its Init state: counters, area, attached objects, shake, outline, shadow
  /// (without animation) and any history.
  /// </summary>
  public void Reset() {
    removedShapeIndex = 0;
    _currentArea = _originalArea;

    RemoveAllDecoratives();
    RemoveAllDecals();

    if (_shake != null) {
      _shake.Reset();
    }

    // Update Collider
    UpdateCollider();

    // Init Points
    _shapePoints = (ShapePoint[])_originalShapePoints.Clone();
    CreateShape(_originalShapePoints);

    // Update Shadow
    UpdateShadow(false);

    // Set New Decoratives & Decals
    SetDecoratives();
    SetDecals();

    if (_history != null) {
      _history.Reset();
    }
  }

  /// <summary>
  /// Places the shape just off the right screen edge (half the screen width in ortho units divided
  /// by contentScale, plus half the bounds width, plus 0.25) and tweens it back to where it was;
  /// the swoosh plays when the tween starts, after any delay.
  /// </summary>
  public void SwipeInAnimation(float time, float delay = 0) {
    Vector3 position = transform.position;
    Vector3 newPos = new Vector3(Device.orthoScreenWidth * 0.5f / Device.contentScale + bounds.size.x * 0.5f + 0.25f, position.y, position.z);
    SetPosition(newPos);

    TweenParms parms = new TweenParms();
    parms.OnPlay(OnSwipeInAnimationPlay);
    parms.Delay(delay);
    parms.Prop("position", position);
    parms.Ease(EaseType.EaseOutSine);
    HOTween.To(transform, time, parms);
  }

  private void OnSwipeInAnimationPlay() {
    _gameController.soundManager.PlayStageClearSwoosh();
  }

  /// <summary>
  /// Tweens the shape past the left edge by half its bounds width. With destroy set it calls
  /// Destroy below on completion. The swoosh plays immediately, not at tween start.
  /// </summary>
  public void SwipeOutAnimation(float time, bool destroy) {
    Vector3 position = transform.position;
    position.x = -bounds.size.x * 0.5f - (Device.orthoScreenWidth * 0.5f - 1f) / Device.contentScale;

    TweenParms parms = new TweenParms();
    parms.Prop("position", position);
    parms.Ease(EaseType.EaseInCubic);
    if (destroy) {
      parms.OnComplete(Destroy);
    }
    HOTween.To(transform, time, parms);

    _gameController.soundManager.PlayStageClearSwoosh();
  }

  /// <summary>
  /// The shadow is parented to the shape's parent, so it has to be destroyed separately from the
  /// shape.
  /// </summary>
  public void Destroy() {
    if (_shadow != null) {
      Destroy(_shadow.gameObject);
    }
    Destroy(gameObject);
  }
}
