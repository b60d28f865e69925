// Stand-in for the Unity engine, which is not rebuilt: the one class the plugin's base class derives from.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }
}
