/*
 * Lets a map flip the vertical part of the player's camera offset. On entry the trigger writes its
 * enable value into a session flag. While that flag is set, an IL hook on Player.CameraTarget
 * negates the Y of the right-hand operand of the addition stored into local 1. The flag stays in
 * the session until another trigger changes it.
 */
using System;
using Microsoft.Xna.Framework;
using Celeste.Mod.Entities;
using Celeste.Mod.Helpers;
using MonoMod.RuntimeDetour;
using MonoMod.Cil;
using System.Reflection;
using Mono.Cecil.Cil;

namespace Celeste.Mod.rensabex.Triggers;

[CustomEntity("rensabex/ReverseYOffsetsTrigger")]
public class ReverseYOffsetsTrigger : Trigger {
    private readonly bool enable;

    public ReverseYOffsetsTrigger(EntityData data, Vector2 offset) : base(data, offset) {
        // A missing key reads as false, so such a trigger turns reversal off.
        this.enable = data.Bool("enable");
    }

    public override void OnEnter(Player player) {
        // The last trigger entered wins; entering one with enable false restores normal offsets.
        rensabexModule.Session.ReverseYOffsets = enable;
    }


    private static ILHook ilHook_Player_get_CameraTarget;

    internal static void Load() {
        ilHook_Player_get_CameraTarget = new ILHook(typeof(Player).GetMethod("get_CameraTarget", BindingFlags.Public | BindingFlags.Instance), Player_get_CameraTarget);
    }

    internal static void Unload() {
        ilHook_Player_get_CameraTarget.Dispose();
        ilHook_Player_get_CameraTarget = null;
    }

    private static void Player_get_CameraTarget(ILContext il) {
        ILCursor cursor = new ILCursor(il);

        if (!cursor.TryGotoNextBestFit(MoveType.Before,
            instr => instr.MatchCall<Vector2>("op_Addition"),
            instr => instr.MatchStloc1())
        ) {
            return;
        }

        // With the flag on, an operand of (8, -20) becomes (8, 20) before it is added; with it
        // off, it passes through unchanged.
        static Vector2 ReverseYOffset(Vector2 orig, Player player) {
            return new Vector2(orig.X, rensabexModule.Session.ReverseYOffsets ? -orig.Y : orig.Y);
        }

        // The operand is already on the stack, so pushing the player lets the delegate take both
        // and leave the new vector for op_Addition.
        cursor.EmitLdarg0();
        cursor.EmitDelegate<Func<Vector2, Player, Vector2>>(ReverseYOffset);
    }
}
