namespace WELTEZA2Console
{
    /// <summary>
    /// The message boxes the view model asks the main window to show.
    /// </summary>
    enum PopupMessageBoxType
    {
        InternalFailure,
        NeedCriticalUpdateService,
        ServiceDoesntInstalled
    }
}
