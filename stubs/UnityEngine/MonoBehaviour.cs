// Stand-in for the Unity engine, which is not rebuilt.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }
}
