/*
 * Runs the built example as its own dotnet process and checks what it prints. The fact checks a
 * full skin on the Paladin body, and the theory checks two argument sets that must log a warning
 * and print no skin.
 */
using System.Diagnostics;
using Xunit;

namespace OopsAllCommando.Tests;

public class ExampleTests
{
    // The example starts the plugin as the game does.
    private static string Run(string arguments)
    {
        // Only standard output is redirected, and example.dll is found relative to the working
        // directory.
        Process process = Process.Start(new ProcessStartInfo("dotnet", "example.dll " + arguments) { RedirectStandardOutput = true });
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // A nonzero exit, such as an uncaught exception in the example, fails here before any
        // output is checked.
        Assert.Equal(0, process.ExitCode);
        return output;
    }

    // Start, language and skin: each shows in what the example prints.
    [Fact]
    public void PaladinGetsThePaliMandoSkin() => Assert.Equal("""
        Skin PaliMando: Palimando, Assets\SkinMods\OopsAllCommando\Icons\PaliMandoIcon.png
        meshPaladin: Assets/Mats/gameplay.mat, RoR2/Base/Shaders/HGStandard.shader, On
        meshSword: Assets/Mats/New Material.mat, RoR2/Base/Shaders/HGStandard.shader, Off
        meshPaladin: Assets\SkinMods\OopsAllCommando\Meshes\meshPaladin.mesh
        meshSword: Assets\SkinMods\OopsAllCommando\Meshes\usurperSword.mesh

        """, Run("RobPaladinBody meshPaladin meshSword"));

    [Theory]
    [InlineData("CommandoBody mdlCommando", "Failed to add \"PaliMando\"")]
    [InlineData("RobPaladinBody meshPaladin", "Field causing issue: Renderer Infos")]
    public void FailureIsLoggedAndAddsNoSkin(string arguments, string warning)
    {
        string output = Run(arguments);
        Assert.Contains(warning, output);
        // Program prints "Skin " only for a skin it found in the body's catalog entry, so its
        // absence shows none was added.
        Assert.DoesNotContain("Skin ", output);
    }
}
