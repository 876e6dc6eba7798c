/// <summary>
/// The menu's dialogs.
/// </summary>
public enum DialogType
{
    About,
    Exit
}
