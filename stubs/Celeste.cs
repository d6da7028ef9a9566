// Stand-in for the game and its mod loader: what the mod calls, and the two routines its hooks patch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoMod.Cil;

namespace Celeste {
    public class Level {
        public Vector2 CameraOffset;
        public bool Ended;
    }

    public class Entity {
        public Vector2 Position;
        public Level Level;
    }

    public class EntityData {
        public Vector2 Position;
        public Vector2[] Nodes = [];
        public Dictionary<string, object> Values = [];

        /// <summary>
        /// A stored value that is not a bool throws here, unlike Celeste, whose EntityData.Bool
        /// also parses string values.
        /// </summary>
        public bool Bool(string name, bool defaultValue = false) => Values.TryGetValue(name, out object value) ? (bool) value : defaultValue;

        public Vector2[] NodesWithPosition(Vector2 offset) => Nodes.Prepend(Position).Select(node => node + offset).ToArray();
    }

    public class Trigger : Entity {
        public Trigger(EntityData data, Vector2 offset) => Position = data.Position + offset;

        public virtual void OnEnter(Player player) { }
    }

    public class Player : Entity {
        public Vector2 CameraTarget {
            get {
                // The offset is added last and stored to local 1: the trigger's hook looks for that.
                Vector2 point = Position - new Vector2(160, 90);
                Vector2 target = point + Level.CameraOffset;
                return target;
            }
        }
    }

    public class BadelineBoost : Entity {
        private bool finalCh9Boost, finalCh9GoldenBoost, finalCh9Dialog;
        public string DialogPlayed;

        public BadelineBoost(Vector2[] nodes, bool lockCamera, bool canSkip, bool finalCh9Boost, bool finalCh9GoldenBoost, bool finalCh9Dialog) {
            Position = nodes[0];
            this.finalCh9Boost = finalCh9Boost;
            this.finalCh9GoldenBoost = finalCh9GoldenBoost;
            this.finalCh9Dialog = finalCh9Dialog;
        }

        public void OnPlayer(Player player) {
            // Runs the whole routine at once inside this call, stepping past each yield, unlike
            // the game, which adds a Coroutine that advances one step per frame.
            for (IEnumerator routine = BoostRoutine(player); routine.MoveNext();) { }
        }

        private IEnumerator BoostRoutine(Player player) {
            player.Position = Position;
            yield return null;
            if (finalCh9Dialog) {
                DialogPlayed = finalCh9GoldenBoost ? "golden" : "final";
            }
            if (finalCh9Boost) {
                Level.Ended = true;
            }
        }
    }
}

namespace Celeste.Mod {
    public abstract class EverestModule {
        public EverestModuleSettings _Settings;
        public EverestModuleSession _Session;
        public EverestModuleSaveData _SaveData;
        public abstract Type SettingsType { get; }
        public abstract Type SessionType { get; }
        public abstract Type SaveDataType { get; }
        public abstract void Load();
        public abstract void Unload();
    }

    public class EverestModuleSettings { }
    public class EverestModuleSession { }
    public class EverestModuleSaveData { }

    public enum LogLevel { Info }

    public static class Logger {
        private static readonly Dictionary<string, LogLevel> levels = [];

        public static void SetLogLevel(string tag, LogLevel level) => levels[tag] = level;
    }
}

namespace Celeste.Mod.Entities {
    public class CustomEntityAttribute(params string[] ids) : Attribute {
        public readonly string[] IDs = ids;
    }
}

namespace Celeste.Mod.Helpers {
    public static class ILCursorExtensions {
        public static bool TryGotoNextBestFit(this ILCursor cursor, MoveType moveType, params Func<Instruction, bool>[] predicates) {
            List<Instruction> instrs = cursor.Context.Instrs;
            for (int i = cursor.Index; i + predicates.Length <= instrs.Count; i++) {
                if (predicates.Select((match, j) => match(instrs[i + j])).All(matched => matched)) {
                    cursor.Index = moveType == MoveType.After ? i + predicates.Length : i;
                    return true;
                }
            }
            return false;
        }
    }
}
