// Stand-in for plug-in namespaces that the game's files import but from which they use nothing.
namespace TMPro
{
}

namespace Spine.Unity
{
}

namespace XGame
{
}

namespace Minis
{
}
