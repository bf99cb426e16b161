// Stands in for Lunar Console: the types its fragments in src/ name; no behaviour.
namespace LunarConsolePlugin
{
    public class CVar { }
}

namespace LunarConsolePluginInternal
{
    public class CAction { }
}
