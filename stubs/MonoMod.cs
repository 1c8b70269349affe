// Stand-in for MonoMod's IL hooking library: the plug-in only names the namespace MonoMod.Cil.
namespace MonoMod.Cil
{
    public class ILContext
    {
    }
}
