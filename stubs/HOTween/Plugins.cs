// Stand-in for HOTween's plugin namespaces: src imports them but uses none of their types (headless; see README).
namespace Holoville.HOTween.Plugins { }
namespace Holoville.HOTween.Plugins.Core { }
