/*
 * Upload steps, numbered 0 for STATE_ZERO through 5 for STATE_SUCCESS.
 */
namespace CyneRel.DataBase
{
    //网络上传状态
    public enum EUpStep
    {
        STATE_ZERO = 0,
        STATE_INIT,
        STATE_CHUNK,
        STATE_NEED_MERGE,
        STATE_UP_OK,
        STATE_SUCCESS
    };
}
