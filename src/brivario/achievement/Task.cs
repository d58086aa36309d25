
namespace brivario.achievement
{
    /// <summary>
    /// A daily task shown by TaskListItem.
    /// </summary>
    public class Task
    {
    }
}
