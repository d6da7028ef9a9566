// Stand-in for MonoMod's IL hooks: a Harmony transpiler hands the instructions to the manipulator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using HarmonyLib;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour {
    public class ILHook : IDisposable {
        private static readonly Harmony harmony = new(typeof(ILHook).FullName);
        private static readonly Dictionary<MethodBase, ILContext.Manipulator> manipulators = [];
        private readonly MethodBase method;

        public ILHook(MethodBase method, ILContext.Manipulator manipulator) {
            this.method = method;
            manipulators[method] = manipulator;
            harmony.Patch(method, transpiler: new HarmonyMethod(((Delegate) Transpiler).Method));
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original) {
            ILContext il = new() { Instrs = instructions.Select(instr => new Instruction(instr)).ToList() };
            manipulators[original](il);
            return il.Instrs;
        }

        public void Dispose() => harmony.Unpatch(method, HarmonyPatchType.Transpiler, harmony.Id);
    }
}

namespace MonoMod.Cil {
    public enum MoveType { Before, After }

    public record ILLabel(Label Target);

    /// <summary>
    /// Holds only the instruction list, unlike MonoMod's ILContext, which also exposes the method
    /// and its body with locals and exception handlers.
    /// </summary>
    public class ILContext {
        public delegate void Manipulator(ILContext il);

        public List<Instruction> Instrs;
    }

    public class Instruction : CodeInstruction {
        public Instruction(CodeInstruction instr) : base(instr) { }

        public object Operand => operand is Label label ? new ILLabel(label) : operand;

        public bool MatchLdloc1() => opcode == OpCodes.Ldloc_1;
        public bool MatchStloc1() => opcode == OpCodes.Stloc_1;
        public bool MatchLdfld<T>(string name) => Is<T>(OpCodes.Ldfld, name);
        public bool MatchCall<T>(string name) => Is<T>(OpCodes.Call, name);
        public bool MatchBrfalse(out ILLabel label) => (label = opcode == OpCodes.Brfalse || opcode == OpCodes.Brfalse_S ? (ILLabel) Operand : null) != null;

        private bool Is<T>(OpCode code, string name) => opcode == code && operand is MemberInfo info && info.DeclaringType == typeof(T) && info.Name == name;
    }

    public class ILCursor(ILContext context) {
        public ILContext Context = context;
        public int Index;

        public Instruction Previous => Context.Instrs[Index - 1];

        public void EmitLdarg0() => Emit(OpCodes.Ldarg_0);
        public void EmitLdloc1() => Emit(OpCodes.Ldloc_1);
        public void EmitBrfalse(ILLabel label) => Emit(OpCodes.Brfalse, label.Target);
        /// <summary>
        /// Emits a direct call to the delegate's method and drops its target, unlike MonoMod, which
        /// can also emit delegates that carry a target.
        /// </summary>
        public void EmitDelegate<T>(T fn) where T : Delegate => Emit(OpCodes.Call, fn.Method);

        private void Emit(OpCode opcode, object operand = null) => Context.Instrs.Insert(Index++, new Instruction(new CodeInstruction(opcode, operand)));
    }
}

namespace MonoMod.Utils {
    public static class Extensions {
        public static MethodInfo GetStateMachineTarget(this MethodInfo method) =>
            method.GetCustomAttribute<StateMachineAttribute>().StateMachineType.GetMethod("MoveNext", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
