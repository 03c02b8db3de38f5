/*
 * Enumerations for a capsule machine screen: boolean flag kinds, background particle kinds and
 * sound effect indices.
 */
namespace Cachapon
{
    public enum SetBoolType
    {
        WINLIST,
        AVOID_CANCEL,
    }
    public enum BgParticle {
        Bubble,
        Clover,
        /// <summary>
        /// End comes after the last particle kind and has value 2.
        /// </summary>
        End
    }

    public enum SoundIndex
    {
        BTN_CLICK,
        WINDOW_IN,
        WINLIST_SHOW,
        WINLIST_UNSHOW,
        MACHINE_ROLL,
        CACHAPON_GET,
        CACHAPON_WIN,
        CACHAPON_BIG_WIN,
        MOVE_MULT_ITEM,
    }
}
