// Stand-in for the Unity engine, not the engine: the UI image, and the audio and rendering namespaces
// that src/ names. No renderer here: an image only holds what the scripts set.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}
