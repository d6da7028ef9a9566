/*
 * Settings type for the module; it declares no options at all.
 */
namespace Celeste.Mod.rensabex;

public class rensabexModuleSettings : EverestModuleSettings {
}
