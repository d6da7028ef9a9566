namespace Celeste.Mod.rensabex;

public class rensabexModuleSession : EverestModuleSession {
    /// <summary>
    /// Starts false, so camera offsets stay normal until a trigger sets it.
    /// </summary>
    public bool ReverseYOffsets { get; set; } = false;
}
