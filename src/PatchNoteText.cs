/// <summary>
/// Holds one read-only Russian label for the update change list.
/// </summary>
public static class PatchNoteText
{
    public static readonly string PatchNoteTextString = "Список изменений обновления";
}
