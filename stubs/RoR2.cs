// Stand-in for Risk of Rain 2: its body catalog, language and skin types.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2;

public class ResourceAvailability
{
    private Action onAvailable;

    /// <summary>
    /// A callback added after MakeAvailable never runs here, unlike the game's
    /// ResourceAvailability, which calls it at once when already available.
    /// </summary>
    public void CallWhenAvailable(Action callback) => onAvailable += callback;

    public void MakeAvailable() => onAvailable?.Invoke();
}

public static class BodyCatalog
{
    public static readonly ResourceAvailability availability = new ResourceAvailability();
    public static SkinDef[][] skins;
    private static GameObject[] bodyPrefabs;

    public static void Init(params GameObject[] prefabs)
    {
        bodyPrefabs = prefabs;
        skins = Array.ConvertAll(prefabs, prefab => new SkinDef[0]);
        availability.MakeAvailable();
    }

    public static GameObject FindBodyPrefab(string bodyName) => Array.Find(bodyPrefabs, prefab => prefab.name == bodyName);

    public static int FindBodyIndex(GameObject bodyPrefab) => Array.IndexOf(bodyPrefabs, bodyPrefab);
}

// There are no string files to load.
public class Language
{
    private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

    public void LoadStrings() => strings.Clear();

    public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

    public string GetLocalizedStringByToken(string token) => strings.TryGetValue(token, out string value) ? value : token;
}

public class SkinDef : ScriptableObject
{
    public Sprite icon;
    public string nameToken;
    public GameObject rootObject;
    public SkinDef[] baseSkins;
    public UnlockableDef unlockableDef;
    public GameObjectActivation[] gameObjectActivations;
    public CharacterModel.RendererInfo[] rendererInfos;
    public MeshReplacement[] meshReplacements;
    public MinionSkinReplacement[] minionSkinReplacements;
    public ProjectileGhostReplacement[] projectileGhostReplacements;

    // Bakes the skin, which fails on a fresh one.
    private void Awake() => _ = rootObject.name + rendererInfos.Length;

    public struct GameObjectActivation { }

    public struct MeshReplacement
    {
        public Renderer renderer;
        public Mesh mesh;
    }

    public struct MinionSkinReplacement { }

    public struct ProjectileGhostReplacement { }
}

public class UnlockableDef : ScriptableObject { }

public class CharacterModel
{
    public struct RendererInfo
    {
        public Renderer renderer;
        public Material defaultMaterial;
        public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
        public bool ignoreOverlays;
    }
}

public class ModelLocator : MonoBehaviour
{
    public Transform modelTransform;
}

public class ModelSkinController : MonoBehaviour
{
    public SkinDef[] skins = new SkinDef[0];
}
