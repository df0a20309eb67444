/*
 * Result codes for adding a mutagen to a slot or clearing a slot.
 */
namespace Assets._Mutagens
{
    public enum AddMutagenMessage
    {
        MutagenAddedCorrectly,
        ChildSlotIsEmpty,
        DifferentTierLevel,
        ClearedSlot,
        CannotClearSlotParentSlotIsFilled
    }
}
