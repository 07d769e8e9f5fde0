/*
 * Four activity states with implicit values 0 to 3; Running, being zero, is the default.
 */
namespace zalnomex.DbTransfer.UserInterface
{
    public enum ActivityStatus
    {
        Running,
        Failed,
        Completed,
        Canceled
    }
}
