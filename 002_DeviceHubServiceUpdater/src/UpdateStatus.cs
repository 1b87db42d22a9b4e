namespace DeviceHub.ServiceUpdater
{
    public enum FileRegistration
    {
        NoRegistration           = 0,
        Register2ServiceHost     = 1,
        Register2Service         = 2,
        Register2PluginServiceHost = 3,
    }

    /// <summary>
    /// Numeric values are fixed so codes keep their meaning when passed as integers; Success is 0.
    /// </summary>
    public enum UpdateStatus
    {
        Success                            = 0,
        ServiceRefusedToStop               = 1,
        ServiceStoppingTookTooLong         = 2,
        CopyingNewFilesFailed              = 3,
        RegisteringCallbackDllFailed       = 4,
        PluginServiceHostNotRunning        = 5,
        UnloadServiceFailed                = 6,
        LoadServiceFailed                  = 7,
        UpdateNotNeeded                    = 8,
        // Nothing was changed: the app package carries no service content to install.
        NotInstalled                       = 9,
        // Nothing was changed: the phone's service configuration cannot be read, so it names no service.
        Unsupported                        = 10,
    }
}
