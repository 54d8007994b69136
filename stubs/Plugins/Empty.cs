// Stand-ins for namespaces the scripts import but use nothing from (the anti-cheat asset, an image-picker plugin,
// the photon client, the lockit editor, the engine's social-platform and serialization namespaces). A namespace
// exists in a library only with a type in it, so each holds one empty marker.
namespace CodeStage.AntiCheat.ObscuredTypes { public sealed class NamespaceMarker { } }
namespace Kakera { public sealed class NamespaceMarker { } }
namespace Cone { public sealed class NamespaceMarker { } }
namespace ExitGames.Client.Photon { public sealed class NamespaceMarker { } }
namespace Lockit { public sealed class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { public sealed class NamespaceMarker { } }
namespace UnityEngine.Serialization { public sealed class NamespaceMarker { } }
