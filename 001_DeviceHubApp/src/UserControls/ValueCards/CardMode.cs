namespace DeviceHub.App.UserControls.ValueCards
{
    /// <summary>
    /// How a value card is shown: Select offers it for choosing, Use shows its working content.
    /// </summary>
    public enum CardMode
    {
        Select,
        Use
    }
}
