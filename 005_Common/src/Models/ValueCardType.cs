namespace Common.Models
{
    /// <summary>
    /// Ordinals are implicit, so appending keeps existing values but inserting shifts them.
    /// </summary>
    public enum ValueCardType
    {
        NoValueCard,
        InviteToCharge,
        StayInTouch,
        Find,
        Ifttt,
        Customize,
        Unknown = NoValueCard,

        // The names the app's value cards use for the cards above.
        None = NoValueCard,
        Charge = InviteToCharge,
        CheckIn = StayInTouch,
        FindMyStuff = Find,
        Action = Ifttt,
        Geofence = Customize,
        TagFinder = Find,
        TagReminder = Customize,
    }
}
