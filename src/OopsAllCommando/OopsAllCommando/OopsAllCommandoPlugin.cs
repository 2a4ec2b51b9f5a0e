/*
 * Loads an embedded asset bundle at startup, puts the game's standard shader on two bundled
 * materials, and hooks language loading to add the skin's display name. Once the body catalog is
 * available, it builds a new SkinDef for the RobPaladinBody model from bundled icon, materials and
 * meshes. It then appends that skin to the model's skin controller and to the catalog's skin
 * table. While the SkinDef is created and filled, SkinDef.Awake is detoured to a no-op. Failures
 * while setting a field are tagged with that field's label and logged rather than rethrown.
 */
using BepInEx;
using BepInEx.Logging;
using RoR2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using MonoMod.RuntimeDetour.HookGen;
using System.Linq;

namespace OopsAllCommando
{
    [BepInPlugin("com.Lannoria.OopsAllCommando", "OopsAllCommando!", "1.0.0")]
    public class OopsAllCommandoPlugin : BaseUnityPlugin
    {
        internal static OopsAllCommandoPlugin Instance { get; private set; }
        /// <summary>
        /// Returns null until Start has set Instance.
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;

        private static AssetBundle assetBundle;
        /// <summary>
        /// Keeps references to every material whose shader was swapped.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        private void Start()
        {
            Instance = this;

            // The bundle must be loaded here, before ReplaceShaders and the deferred
            // BodyCatalogInit read from it.
            using (Stream x = Assembly.GetExecutingAssembly().GetManifestResourceStream("OopsAllCommando.lannoriaoopsallcommando"))
                assetBundle = AssetBundle.LoadFromStream(x);

            // Defers skin creation until BodyCatalog can resolve body prefabs by name.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Detours Language.LoadStrings so the skin's name token is added every time a language
            // loads its strings.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);

            ReplaceShaders();
        }

        private static void ReplaceShaders()
        {
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                "Assets/Mats/gameplay.mat",
                "Assets/Mats/New Material.mat");
        }

        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // Blocks until the addressable shader is loaded, so the loop below always has a shader
            // to assign.
            Shader shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();

            foreach (string materialPath in materialPaths)
            {
                Material material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = shader;
                materialsWithRoRShader.Add(material);
            }
        }

        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original loader runs first, so the token set below overrides any value loaded
            // for the same key.
            orig(self);

            self.SetStringByToken("LANNORIA_SKIN_PALIMANDO_NAME", "Palimando");
        }

        /// <summary>
        /// Never calls orig, so SkinDef.Awake is skipped while this detour is installed.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {
        }

        private static void BodyCatalogInit()
        {
            MethodInfo skinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);

            // Installed only around skin creation, so the no-op Awake affects only SkinDefs
            // created in that call.
            HookEndpointManager.Add(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

            AddRobPaladinBodyPaliMandoSkin();

            HookEndpointManager.Remove(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }

        private static void AddRobPaladinBodyPaliMandoSkin()
        {
            string bodyName = "RobPaladinBody";
            string skinName = "PaliMando";

            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);

                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                GameObject modelObject = modelLocator.modelTransform.gameObject;
                ModelSkinController modelSkinController = modelObject.GetComponent<ModelSkinController>();

                // Passing true includes inactive children, so meshPaladin and meshSword are found
                // even if they are disabled.
                Renderer[] modelRenderers = modelObject.GetComponentsInChildren<Renderer>(true);

                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\OopsAllCommando\\Icons\\PaliMandoIcon.png"));
                skin.name = skinName;
                skin.nameToken = "LANNORIA_SKIN_PALIMANDO_NAME";
                skin.rootObject = modelObject;
                TryCatchThrow("Base Skins", () => skin.baseSkins = Array.Empty<SkinDef>());
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());

                // First throws if a named renderer is absent; the wrapper turns that into an
                // exception labelled "Renderer Infos".
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Mats/gameplay.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = modelRenderers.First(r => r.name == "meshPaladin")
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Mats/New Material.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                        ignoreOverlays = false,
                        renderer = modelRenderers.First(r => r.name == "meshSword")
                    }
                });

                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                          mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\OopsAllCommando\\Meshes\\meshPaladin.mesh"),
                          renderer = modelRenderers.First(r => r.name == "meshPaladin")
                    },
                    new SkinDef.MeshReplacement
                    {
                          mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\OopsAllCommando\\Meshes\\usurperSword.mesh"),
                          renderer = modelRenderers.First(r => r.name == "meshSword")
                    },
                });

                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                // Grows the array by one slot, e.g. from 3 skins to 4, with the new skin placed at
                // index 3.
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                modelSkinController.skins[modelSkinController.skins.Length - 1] = skin;
                // Replaces the catalog's skin array for this body with the controller's array, so
                // both list the new skin.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;
            }
            catch (Exception e)
            {
                // For failures inside TryCatchThrow, e.Message is the field label and
                // InnerException is the original error. For other failures, Message is the raw
                // error text and InnerException may be null.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// Rethrows any failure as a new Exception with the given label as its message and the
        /// original exception as its inner exception. A null action does nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { throw new Exception(message, e); }
        }
    }
}
