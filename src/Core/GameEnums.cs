/*
 * Enumerates the mask kinds, with None as the default value, and the heist location kinds.
 */
namespace MaskGame.Core
{
    public enum MaskType
    {
        None,
        Axolotl,
        Balaclava,
        Golden,
        Medical,
        Melon,
        Samurai,
        Theatre
    }

    public enum HeistType
    { 
        Aquarium,
        Bank,
        Church,
        GenericHouse,
        Juwelier,
        LongHouse,
        PartyHouse,
        Mueseum,
        Theatre,
        Park
    }
}
