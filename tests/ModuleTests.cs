using System;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.rensabex;
using Celeste.Mod.rensabex.Entities;
using Celeste.Mod.rensabex.Triggers;
using Microsoft.Xna.Framework;
using Xunit;

namespace rensabex.Tests;

// The hooks patch the whole process, so every test lives in this one class.
public class ModuleTests : IDisposable {
    private readonly rensabexModule module = new();
    /// <summary>
    /// With the player at (200,100), the plain target is (200,100) - (160,90) + (8,-24) = (48,-14);
    /// the X of 8 shows that X is left alone.
    /// </summary>
    private readonly Level level = new() { CameraOffset = new Vector2(8, -24) };
    private readonly Player player;

    public ModuleTests() {
        module._Session = (EverestModuleSession) Activator.CreateInstance(module.SessionType);
        module.Load();
        player = new Player { Position = new Vector2(200, 100), Level = level };
    }

    public void Dispose() => module.Unload();

    private void Enter(bool enable) =>
        new ReverseYOffsetsTrigger(new EntityData { Values = { ["enable"] = enable } }, Vector2.Zero).OnEnter(player);

    /// <summary>
    /// Level must be set first, as the boost routine writes Level.Ended. The flag is never reset,
    /// so once a call sets it, every later call in the same test returns true; the tests therefore
    /// check the false case first.
    /// </summary>
    private bool EndsLevel(BadelineBoost boost) {
        boost.Level = level;
        boost.OnPlayer(player);
        return level.Ended;
    }

    [Fact]
    public void TriggerReversesOnlyTheOffsetsY() {
        Enter(true);
        // With the offset's Y reversed, the target is (40,10) + (8,24) = (48,34).
        Assert.Equal(new Vector2(48, 34), player.CameraTarget);
        Enter(false);
        Assert.Equal(new Vector2(48, -14), player.CameraTarget);
    }

    [Fact]
    public void ModBoostPlaysDialogButOnlyPlainBoostEndsLevel() {
        Ch9BadelineBoostDontEndLevel boost = new(new EntityData(), Vector2.Zero);
        Assert.False(EndsLevel(boost));
        Assert.Equal("final", boost.DialogPlayed);
        // The arguments are nodes, lockCamera, canSkip, finalCh9Boost, finalCh9GoldenBoost and
        // finalCh9Dialog, so this is the plain game boost with the final flag set.
        Assert.True(EndsLevel(new BadelineBoost([Vector2.Zero], true, false, true, false, true)));
    }

    [Fact]
    public void UnloadPutsBothGameMethodsBack() {
        Enter(true);
        module.Unload();
        Assert.Equal(new Vector2(48, -14), player.CameraTarget);
        // Once more, as two leftover flips of Y would cancel out.
        module.Load();
        module.Unload();
        Assert.Equal(new Vector2(48, -14), player.CameraTarget);
        Assert.True(EndsLevel(new Ch9BadelineBoostDontEndLevel(new EntityData(), Vector2.Zero)));
        // Dispose unloads it again.
        module.Load();
    }
}
