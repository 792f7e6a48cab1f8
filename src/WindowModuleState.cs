/// <summary>
/// The module window's own state, saved with its layers by ModuleEditorClasses and handed back by
/// Load; the game keeps nothing in it.
/// </summary>
public class WindowModuleState
{
}
