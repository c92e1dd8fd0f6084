// Namespaces the game's files import that hold none of the game's types; declared so the imports
// compile.
namespace Communication { internal class NamespacePlaceholder { } }
namespace GameStructure { internal class NamespacePlaceholder { } }
namespace InGameMenu { internal class NamespacePlaceholder { } }
namespace Is { internal class NamespacePlaceholder { } }
namespace JUTPack.IAP { internal class NamespacePlaceholder { } }
namespace MovieUi { internal class NamespacePlaceholder { } }
namespace ProjectParadise { internal class NamespacePlaceholder { } }
namespace Senia { internal class NamespacePlaceholder { } }
namespace Senia.Define { internal class NamespacePlaceholder { } }
namespace SeniaGameConfig { internal class NamespacePlaceholder { } }
namespace Story { internal class NamespacePlaceholder { } }
namespace UI { internal class NamespacePlaceholder { } }
