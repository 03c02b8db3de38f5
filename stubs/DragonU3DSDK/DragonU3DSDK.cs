// Stand-in for the in-house DragonU3DSDK (its Cocos-lib network API): only the error code the
// old machine host reports when a machine fails to start.
namespace DragonU3DSDK.Network.API.Cocoslib
{
    public enum APIErrorCode
    {
        /// <summary>The machine could not be initialised (numbered as the game's own init error type).</summary>
        MACHINE_INIT_ERR = 200,
    }
}
