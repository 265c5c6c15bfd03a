// Stand-in for the Unity engine (UnityEngine): namespaces src only names in using lines.
namespace UnityEngine.Playables
{
    /// <summary>Keeps the namespace in the assembly's metadata (a namespace without types is not visible to other assemblies).</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Keeps the namespace in the assembly's metadata (a namespace without types is not visible to other assemblies).</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.TextCore
{
    /// <summary>Keeps the namespace in the assembly's metadata (a namespace without types is not visible to other assemblies).</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Animations
{
    /// <summary>Keeps the namespace in the assembly's metadata (a namespace without types is not visible to other assemblies).</summary>
    internal static class NamespaceMarker
    {
    }
}
