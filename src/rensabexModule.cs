/*
 * Registers the mod with Everest and exposes typed static accessors for its settings, session and
 * save data through Instance. Load installs both IL hooks and Unload removes them.
 */
using System;

namespace Celeste.Mod.rensabex;


public class rensabexModule : EverestModule {
    public static rensabexModule Instance { get; private set; }

    public override Type SettingsType => typeof(rensabexModuleSettings);
    /// <summary>
    /// Each accessor casts the base-class object and depends on Instance having been set by the
    /// constructor.
    /// </summary>
    public static rensabexModuleSettings Settings => (rensabexModuleSettings) Instance._Settings;

    public override Type SessionType => typeof(rensabexModuleSession);
    public static rensabexModuleSession Session => (rensabexModuleSession) Instance._Session;

    public override Type SaveDataType => typeof(rensabexModuleSaveData);
    public static rensabexModuleSaveData SaveData => (rensabexModuleSaveData) Instance._SaveData;



    public rensabexModule() {
        // The static Settings, Session and SaveData accessors read through this reference.
        Instance = this;
        Logger.SetLogLevel(nameof(rensabexModule), LogLevel.Info);
    }

    public override void Load() {
        Entities.Ch9BadelineBoostDontEndLevel.Load();
        Triggers.ReverseYOffsetsTrigger.Load();
    }

    public override void Unload() {
        Entities.Ch9BadelineBoostDontEndLevel.Unload();
        Triggers.ReverseYOffsetsTrigger.Unload();
    }
}
