/// <summary>
/// Keys of the parameter dictionary passed to ModalWindowsManager.CreateModalWindow.
/// </summary>
public enum ModalWindowsParameters
{
    Header,
    Message,
    City,
    CityInfoModalType,
    Level,
    Page,
    ShareModalType,
    FirstWinBonusCallback,
    CloseAction,
    TryAction,
    CloseButtonText,
    TryButtonText,
    CloseButtonColor,
    TryButtonColor,
    CloseButtonVisible,
    TryButtonVisible
}
