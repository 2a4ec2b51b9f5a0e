// Does the game's part, as README.md says.
using OopsAllCommando;
using RoR2;
using System;
using System.Reflection;
using UnityEngine;

// Start is called by reflection before BodyCatalog.Init, because availability here only calls back
// what was added before MakeAvailable runs.
OopsAllCommandoPlugin plugin = new GameObject("BepInEx").AddComponent<OopsAllCommandoPlugin>();
typeof(OopsAllCommandoPlugin).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);

// args[0] names the body and each later argument becomes a renderer under the model, so
// "RobPaladinBody meshPaladin meshSword" gives two renderers.
GameObject body = new GameObject(args[0]);
GameObject model = new GameObject("model");
body.AddComponent<ModelLocator>().modelTransform = model.transform;
model.AddComponent<ModelSkinController>();
foreach (string rendererName in args[1..])
{
    new GameObject(rendererName).AddComponent<Renderer>().gameObject.transform.SetParent(model.transform);
}
BodyCatalog.Init(body);

Language language = new Language();
language.LoadStrings();
// Init gave this body an empty array, so nothing prints unless that array was replaced; a failed
// skin prints no "Skin" line.
foreach (SkinDef skin in BodyCatalog.skins[BodyCatalog.FindBodyIndex(body)])
{
    // A token with no string set prints as the token itself.
    Console.WriteLine($"Skin {skin.name}: {language.GetLocalizedStringByToken(skin.nameToken)}, {skin.icon.name}");
    foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
        Console.WriteLine($"{info.renderer.name}: {info.defaultMaterial.name}, {info.defaultMaterial.shader.name}, {info.defaultShadowCastingMode}");
    foreach (SkinDef.MeshReplacement replacement in skin.meshReplacements)
        Console.WriteLine($"{replacement.renderer.name}: {replacement.mesh.name}");
}
