// Stand-in for SDKs the game imports but never calls (TheBackend, Mobile Touch Camera, Game Data
// Editor, DOTween, Damage Numbers Pro, Devion UI Widgets, I2 Localization, SimpleJSON, Unity Ads and
// Assertions): their namespaces only, so the imports compile. Nothing in them is used.
namespace BackEnd { internal class NamespacePlaceholder { } }
namespace BitBenderGames { internal class NamespacePlaceholder { } }
namespace GameDataEditor { internal class NamespacePlaceholder { } }
namespace DG.Tweening { internal class NamespacePlaceholder { } }
namespace DamageNumbersPro { internal class NamespacePlaceholder { } }
namespace DevionGames.UIWidgets { internal class NamespacePlaceholder { } }
namespace I2.Loc { internal class NamespacePlaceholder { } }
namespace SimpleJSON { internal class NamespacePlaceholder { } }
namespace UnityEngine.Advertisements { internal class NamespacePlaceholder { } }
namespace UnityEngine.Assertions { internal class NamespacePlaceholder { } }
