/// <summary>
/// Colour of a modal window button; the value indexes ModalWindowsManager.buttonSprites.
/// </summary>
public enum ButtonColorType
{
    Blue = 0,
    Yellow = 1
}
