// The start: does the mod loader's and the game's part, on the stand-ins in stubs/.
using System;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Celeste.Mod.rensabex;
using Microsoft.Xna.Framework;

// As the loader does: the module gets settings, save data and a session of its types, then loads.
rensabexModule module = new();
module._Settings = (EverestModuleSettings) Activator.CreateInstance(module.SettingsType);
module._SaveData = (EverestModuleSaveData) Activator.CreateInstance(module.SaveDataType);
module._Session = (EverestModuleSession) Activator.CreateInstance(module.SessionType);
module.Load();

// As the game does on loading a level: each entity is built from its map name.
Level level = new() { CameraOffset = new Vector2(0, -24) };
Player player = new() { Position = new Vector2(200, 100), Level = level };
Entity Build(string name, EntityData data) {
    Type type = module.GetType().Assembly.GetTypes().First(candidate => candidate.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(name) == true);
    Entity entity = (Entity) Activator.CreateInstance(type, data, Vector2.Zero);
    entity.Level = level;
    return entity;
}
Trigger trigger = (Trigger) Build("rensabex/ReverseYOffsetsTrigger", new EntityData { Values = { ["enable"] = true } });
BadelineBoost boost = (BadelineBoost) Build("rensabex/Ch9BadelineBoostDontEndLevel", new EntityData { Position = new Vector2(240, 80) });

Console.WriteLine($"Camera target: {player.CameraTarget}");
trigger.OnEnter(player);
Console.WriteLine($"Camera target in the trigger: {player.CameraTarget}");
boost.OnPlayer(player);
Console.WriteLine($"Boost dialog: {boost.DialogPlayed}; level ended: {level.Ended}");

module.Unload();
