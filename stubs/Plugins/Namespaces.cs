// Stand-in for plug-in namespaces that the game's files import but from which they use nothing.
namespace TMPro
{
}

namespace XGame
{
}

namespace Minis
{
}

namespace Parabox.XML.MusicXml
{
}

namespace B1
{
}
