namespace SecGrd
{
    /// <summary>
    /// The results SecGrd prints. 0-4 are its own; the others are the service's ImportSecureConfig
    /// replies.
    /// </summary>
    enum SecurityGuardResultCode
    {
        CreateSucceeded = 0,
        CreateFail = 1,
        PasswordMismatch = 2,
        FilePathNotExist = 3,
        BothMismatch = 4,
        XmlTranformFail = 5,
        InputDataFormatFail = 6,
        ImportSecureSuccess = 7,
        NoAbminstalled = 8,
        NoConfigureExist = 9,
        ImportSRestrictionFail = 10,
        ImportDevlockFail = 11,
        ImportSecureFail = 12,
    }
}
