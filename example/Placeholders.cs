namespace Example
{
    public static class QuestScenes { public static void BuildQuestSelect() { } public static void BuildQuestJunbi() { } }
    public static class BattleScene { public static void Build() { } }
    public static class SkillScenes { public static void BuildCharaSkill() { } }
    public static class ZukanScene { public static void Build() { } }
}
