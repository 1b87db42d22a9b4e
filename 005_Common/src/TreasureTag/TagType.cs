namespace Common.TreasureTag
{
    /// <summary>
    /// to be used when determining which images to show for the accessory
    /// </summary>
    public enum TagType
    {
        /// <summary>
        /// First member, so it is the value of an unset field.
        /// </summary>
        Unknown, // default
        Precious,
        PreciousMini,
        Valora
    }
}
