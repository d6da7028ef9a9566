/*
 * Provides a Badeline boost built with the final Chapter 9 boost and dialog flags set, plus an IL
 * hook on the boost coroutine. For instances of this class only, the hook makes the finalCh9Boost
 * check skip its guarded block as if the flag were false. Load installs the hook and Unload
 * disposes it.
 */
using System;
using Microsoft.Xna.Framework;
using Celeste.Mod.Entities;
using Celeste.Mod.Helpers;
using MonoMod.RuntimeDetour;
using MonoMod.Utils;
using MonoMod.Cil;
using Mono.Cecil.Cil;

namespace Celeste.Mod.rensabex.Entities;

[CustomEntity("rensabex/Ch9BadelineBoostDontEndLevel")]
public class Ch9BadelineBoostDontEndLevel : BadelineBoost {
    public Ch9BadelineBoostDontEndLevel(Vector2[] nodes, bool lockCamera, bool canSkip) : base(nodes, lockCamera, canSkip, finalCh9Boost: true, finalCh9GoldenBoost: false, finalCh9Dialog: true) { }
    /// <summary>
    /// Map data supplies the nodes with the entity position included; lockCamera defaults to true
    /// and canSkip to false.
    /// </summary>
    public Ch9BadelineBoostDontEndLevel(EntityData data, Vector2 offset)
        : this(data.NodesWithPosition(offset), data.Bool("lockCamera", true), data.Bool("canSkip", false)) {
    }


    private static ILHook ilHook_BadelineBoost_BoostRoutine;

    internal static void Load() {
        // BoostRoutine is an iterator, so its body lives in the compiler-built state machine's
        // MoveNext, which is what gets patched.
        ilHook_BadelineBoost_BoostRoutine = new ILHook(typeof(BadelineBoost).GetMethod("BoostRoutine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetStateMachineTarget(), BadelineBoost_BoostRoutine);
    }

    internal static void Unload() {
        ilHook_BadelineBoost_BoostRoutine.Dispose();
        ilHook_BadelineBoost_BoostRoutine = null;
    }

    private static void BadelineBoost_BoostRoutine(ILContext il) {
        ILCursor cursor = new ILCursor(il);

        // If the load-field-and-branch sequence is not found, the method is left unchanged and
        // every boost keeps its normal behaviour.
        if (!cursor.TryGotoNextBestFit(MoveType.After,
            instr => instr.MatchLdloc1(),
            instr => instr.MatchLdfld<BadelineBoost>("finalCh9Boost"),
            instr => instr.MatchBrfalse(out _)
        )) {
            return;
        }

        static bool ShouldEndLevel(BadelineBoost boost) {
            return boost is not Ch9BadelineBoostDontEndLevel;
        }

        // Previous is the matched brfalse, and its operand is the target taken when finalCh9Boost
        // is false.
        ILLabel label = (ILLabel) cursor.Previous.Operand;
        cursor.EmitLdloc1();
        cursor.EmitDelegate<Func<BadelineBoost, bool>>(ShouldEndLevel);
        // This extra branch runs only after the flag test has passed; ordinary boosts get true and
        // fall through unchanged.
        cursor.EmitBrfalse(label);
    }
}
