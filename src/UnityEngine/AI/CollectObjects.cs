/*
 * Declares three choices for which objects to collect, with fixed integer values.
 */
namespace UnityEngine.AI {
    public enum CollectObjects {
        All = 0,
        Volume = 1,
        Children = 2,
    }
}
