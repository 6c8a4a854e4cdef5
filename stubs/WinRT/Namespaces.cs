// Stand-in for the Windows API: namespaces the engine imports but uses nothing from. Each holds one empty internal
// marker so that the imports resolve.
namespace Windows.ApplicationModel.Core { static class NamespaceMarker { } }
namespace Windows.ApplicationModel.Payments { static class NamespaceMarker { } }
namespace Windows.ApplicationModel.Resources.Core { static class NamespaceMarker { } }
namespace Windows.Data.Json { static class NamespaceMarker { } }
namespace Windows.Devices { static class NamespaceMarker { } }
namespace Windows.Devices.Enumeration { static class NamespaceMarker { } }
namespace Windows.Foundation.Collections { static class NamespaceMarker { } }
namespace Windows.Graphics.Display { static class NamespaceMarker { } }
namespace Windows.Networking.Connectivity { static class NamespaceMarker { } }
namespace Windows.Networking.PushNotifications { static class NamespaceMarker { } }
namespace Windows.Security.Cryptography { static class NamespaceMarker { } }
namespace Windows.Security.Cryptography.Core { static class NamespaceMarker { } }
namespace Windows.Security.Cryptography.DataProtection { static class NamespaceMarker { } }
namespace Windows.UI.Text { static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Automation { static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Data { static class NamespaceMarker { } }
namespace Windows.UI.Xaml.Input { static class NamespaceMarker { } }
