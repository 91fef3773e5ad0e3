// Stand-in for the game engine's UI and event types: Text, Toggle and UnityAction.
// Nothing is drawn; each keeps the value its callers set and read.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Toggle : Behaviour
    {
        public bool isOn { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
