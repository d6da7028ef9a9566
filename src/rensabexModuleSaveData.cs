/*
 * Save data type; it declares no fields, so nothing module-specific persists.
 */
namespace Celeste.Mod.rensabex;

public class rensabexModuleSaveData : EverestModuleSaveData {
}
