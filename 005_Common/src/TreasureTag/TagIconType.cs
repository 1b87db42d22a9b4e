/*
 * Icon choices for a tag, numbered implicitly from Default (0) to Bicycle (11).
 */
namespace Common.TreasureTag
{
    public enum TagIconType
    {
        Default,
        Star,
        Heart,
        Keys,
        Wallet,
        Suitcase,
        Backpack,
        Bag,
        Umbrella,
        Toy,
        Car,
        Bicycle,
    }

}
