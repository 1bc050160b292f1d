// A stand-in for the XNA Framework: the code only imports these namespaces, so each holds one
// XNA type for the imports to compile.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide { }
}

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer { }
}

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer { }
}
