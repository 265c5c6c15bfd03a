// Stand-in for the namespaces of outside packages that the scripts name only in unused `using` lines.
// A namespace reaches another assembly only through a type, so each holds one internal marker class.

namespace RSA
{
    internal static class NamespaceMarker { }
}

namespace VFX
{
    internal static class NamespaceMarker { }
}

namespace SaveManagement
{
    internal static class NamespaceMarker { }
}

namespace Valve.VR.Extras
{
    internal static class NamespaceMarker { }
}

namespace StarterAssets
{
    internal static class NamespaceMarker { }
}

namespace TheKiwiCoder
{
    internal static class NamespaceMarker { }
}

namespace UnityToolbagExtensions
{
    internal static class NamespaceMarker { }
}

namespace Gamekit3D
{
    internal static class NamespaceMarker { }
}

namespace AmazingAssets.TerrainToMesh
{
    internal static class NamespaceMarker { }
}

namespace TOD
{
    internal static class NamespaceMarker { }
}

namespace Sirenix.Serialization
{
    internal static class NamespaceMarker { }
}

namespace ParadoxNotion.Serialization
{
    internal static class NamespaceMarker { }
}
