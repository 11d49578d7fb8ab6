// Stand-in for the UnityEditor namespace, only so that `using UnityEditor;` compiles (headless; see README).
namespace UnityEditor
{
    internal static class EditorNamespace { }
}
