// Stand-in for the CyleVia libraries: the game imports CyleVia.Extensions and CyleVia.Utils and uses nothing from them.
namespace CyleVia.Extensions
{
    internal class Placeholder
    {
    }
}

namespace CyleVia.Utils
{
    internal class Placeholder
    {
    }
}
