// Stand-in for MonoMod's HookGen: hooks hand on to Lib.Harmony, which detours the hooked method.
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.RuntimeDetour.HookGen;

public static class HookEndpointManager
{
    private static readonly Harmony harmony = new Harmony("HookGen");
    private static readonly Dictionary<MethodBase, Delegate> hooks = new Dictionary<MethodBase, Delegate>();
    [ThreadStatic] private static bool callingOriginal;

    public static void Add(MethodBase method, Delegate hookDelegate)
    {
        // Keeps one hook per method, replacing any earlier; MonoMod stacks them.
        hooks[method] = hookDelegate;
        harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager), nameof(Prefix)));
    }

    public static void Remove(MethodBase method, Delegate hookDelegate)
    {
        hooks.Remove(method);
        harmony.Unpatch(method, HarmonyPatchType.All, harmony.Id);
    }

    // Runs the hook in place of the method; its orig runs the method.
    private static bool Prefix(object __instance, MethodBase __originalMethod)
    {
        if (callingOriginal)
        {
            callingOriginal = false;
            return true;
        }
        Action<object> orig = self =>
        {
            callingOriginal = true;
            __originalMethod.Invoke(self, null);
        };
        hooks[__originalMethod].DynamicInvoke(orig, __instance);
        return false;
    }
}
