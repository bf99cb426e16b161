/*
 * Callback that receives the console variable whose value changed.
 */
namespace LunarConsolePlugin
{
    public delegate void CVarChangedDelegate(CVar cvar);
}
