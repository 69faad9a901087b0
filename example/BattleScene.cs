// Placeholder: builds the BattleScene scenes (to be written).
namespace Example
{
    public static class BattleScene
    {
        public static void Build() { }
    }
}
