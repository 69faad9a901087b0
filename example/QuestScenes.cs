// Placeholder: builds the QuestScenes scenes (to be written).
namespace Example
{
    public static class QuestScenes
    {
        public static void BuildQuestSelect() { }
        public static void BuildQuestJunbi() { }
    }
}
