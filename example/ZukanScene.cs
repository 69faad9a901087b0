// Placeholder: builds the ZukanScene scenes (to be written).
namespace Example
{
    public static class ZukanScene
    {
        public static void Build() { }
    }
}
