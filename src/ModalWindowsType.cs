/// <summary>
/// Modal windows that ModalWindowsManager.CreateModalWindow can open.
/// </summary>
public enum ModalWindowsType
{
    InfoModal,
    /// <summary>
    /// GameManagersScript opens this for error, network-error and HTTP-error events, passing a
    /// Message parameter, plus CloseAction and TryAction when it has them.
    /// </summary>
    ErrorModal,
    CityInfoModal,
    TravelModal,
    TransportModal,
    WinModal,
    LoseModal,
    TiredModal,
    StoreModal,
    VehicleStoreModal,
    FirstWinBonusModal,
    ExitModal,
    DailyModal,
    ShareModal,
    DidYouKnowModalWindow,
    SettingsModal,
    ProfileModal,
    GoogleVoteModal,
    InvalidGameVersion
}
