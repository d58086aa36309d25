// Stand-in for the Opencoding console (Opencoding.Console): the Logger type the game aliases (no member is used).
namespace Opencoding.Console
{
    public static class Logger
    {
    }
}
