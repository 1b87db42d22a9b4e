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
        Unknown = NoValueCard
    }
}
